/*
 * Builds the editor description for one rule type, whose edited items are ContractRule objects.
 * RuleControlBase.setup constructs the helper with its rule's identifier and calls Create once. It
 * passes the shared interval editor only when IsRuleConfigurationNeeded returns true, and passes
 * the rule-specific configuration editor when GetConfigurationEditor returns one. The two optional
 * editors change the result: a configuration editor turns Options from a hidden plain string into
 * a child item round-tripped through that editor's Serialize and Deserialize, and an interval
 * editor adds a RuleInterval list field, a detailed child editor entry and an extra "new from"
 * field. The file also declares three delegate shapes over interval configuration data, and the
 * IRuleEditor interface through which rule controls hand out the finished editor.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Rule.Base
{
    /// <summary>
    /// The "signature" of a function to get the value of a field in the rule interval configuration
    /// </summary>
    public delegate T FieldAccess<T>(RuleIntervalConfig cfg);

    /// <summary>
    /// The "signature" of a function to interrogate the rule interval configuration
    /// </summary>
    /// <param name="cfg">The configuration object</param>
    /// <returns>A boolean, true if the call is to be considered true</returns>
    public delegate bool FieldPredicate(RuleIntervalConfig cfg);

    /// <summary>
    /// The "signature" of a function that interrogates a certain resulting interval.
    /// </summary>
    public delegate bool IntervalPredicate(ResultingInterval r);

    /// <summary>
    /// Helper class to create the rule type-specific parts of a rule editor
    /// </summary>
    public class RuleTypeEditorHelper
    {
        /// <summary>
        /// Holds a copy of the identifier's Name, overwritten by each Create call.
        /// </summary>
        string ruleTypeName;
        /// <summary>
        /// Set only by the constructor; Create reads its Name both here and inside the
        /// NewDefaultValues lambda, which captures this helper.
        /// </summary>
        RuleTypeIdentifier ruleTypeIdentifier;


        /// <summary>
        /// Initiates the helper
        /// </summary>
        /// <param name="ruleTypeIdentifier">The identifier for the rule class</param>
        public RuleTypeEditorHelper(RuleTypeIdentifier ruleTypeIdentifier)
        {
            // Nothing is built yet; the editor only exists once Create is called with the URI and
            // the optional child editors.
            this.ruleTypeIdentifier = ruleTypeIdentifier;
        }

        /// <summary>
        /// Build the usual components of a rule type editor.
        /// </summary>
        /// <param name="editorUri">The URI for the created editor (should have the type of  the rule included</param>
        /// <param name="contractRuleIntervaleEditor">The editor for the contract 
        /// interval configuration. May be null if the rule does not use 
        /// contract interval</param>
        /// <param name="ruleConfigEditor">The editor for the rule configuration.
        /// May be null if the rule does not use a rule config</param>
        /// <returns>A pre-filled editor</returns>
        public SimpleClientEditor Create(string editorUri, 
            SimpleClientEditor contractRuleIntervaleEditor,
            SimpleClientEditor ruleConfigEditor)
        {
            // The identifier is fixed for the helper's lifetime, so repeated Create calls store
            // the same name.
            ruleTypeName = ruleTypeIdentifier.Name;

            // First the basic editor data
            SimpleClientEditor editor = new SimpleClientEditor
            {
                ComponentUri = editorUri, // The editor's uri				
                Caption = "Regelinställningar",		// Editors caption
                CaptionTextId = "Text_Editor_Caption",		// Editors captions text_id
                ToolTip = "",
                ToolTipTextId = "Text_Editor_ToolTip",
                DescriptionName = new StringValueDescription(),
                ItemName = delegate(Object rule)
                {
                    // The item's display name is the rule's Name wrapped as TSString; the cast
                    // assumes every item handed to this editor is a ContractRule and throws
                    // InvalidCastException otherwise.
                    return new TSString(((ContractRule)rule).Name);
                },
                NewDefaultValues = (rule) =>
                    {
                        // Fills a freshly created item in place and returns the same object, so
                        // the editor gets its defaults without a second instance.
                        var ret = rule as ContractRule;
                        // default values for a new rule editor
                        ret.Name = "Ange instans namn";
                        // This default string is also what GetChildValues below passes to the
                        // configuration editor's Deserialize when a new rule is opened with a
                        // configuration editor present.
                        ret.Options = "Attendence";
                        // Stamps the new rule with this helper's rule type name, which the hidden
                        // read-only Type field then shows, tying the item to the rule control that
                        // created it.
                        ret.Type = ruleTypeIdentifier.Name;
                        // New rules start inactive, matching the IsActive field's TSBool(false)
                        // default.
                        ret.IsActive = false;
                        // IsActive is mapped with FieldName_IsSpecified pointing at
                        // IsActiveSpecified, so this flag marks the false value as set rather than
                        // absent.
                        ret.IsActiveSpecified = true;
                        // Returns the same object received, now carrying the defaults.
                        return ret;
                    },
                ResourceTypeName = "LanvoTo.WebTime.Bocif.ContractRule"
            };
            // All fields sit in one non-collapsed group; when contractRuleIntervaleEditor is null
            // the last element of this list is null rather than omitted, and when ruleConfigEditor
            // is null Options becomes a plain hidden string field instead of a child item.
            editor.FieldGroupList = new List<SimpleClientEditorFieldGroup>
            {
                new SimpleClientEditorFieldGroup
                {
                    // Each Swedish caption is paired with a TextId, the key looked up in the text
                    // domains configured by RuleControlBase.
                    GroupName = "Regelnamn",
                    GroupNameTextId = "Text_Editor_GroupName",
                    ToolTip = "Regeltyper",
                    ToolTipTextId = "Text_EditorToolTipGroupName",
                    Collapsed = false,
                    FieldList = new List<SimpleClientEditorFieldDescription>
                    {
                        new SimpleClientEditorFieldDescription
                        {
                            // The Id field is marked as the identity and hidden, so it keys the
                            // item without appearing in the form.
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.ContractRule",
                            FieldName = "Id",   // Name on the field as it is in the datatype
                            TSValueTypeName = "PRITANEX.Shared.Items.TSIdent", // TSValueType
                            ValueDescription = new IdentValueDescription // ValueDescription		
                            {
                                IsIdentity = true,
                                Hidden = true
                            }
                        },
                        new SimpleClientEditorFieldDescription
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.ContractRule",
                            FieldName = "Name",   // Name on the field as it is in the datatype
                            TSValueTypeName = "PRITANEX.Shared.Items.TSString", // TSValueType
                            ValueDescription = new StringValueDescription // ValueDescription		
                            {
                                Label = "Namn",		// Editors label
                                LabelTextId = "Text_Editor_Name",			// Editors label in textresource					
                                ToolTip = "Namnet på regeln.",
                                ToolTipTextId = "Text_Editor_ToolTipName",			// Editors label in textresource
                                Hidden = false,
                                Nullable = false,
                                DefaultValue = new TSString("defaultValue"),
                                MinLen = 0,
                                MaxLen = 4000
                            }
                        },
                       new SimpleClientEditorFieldDescription 
                        {     
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.ContractRule",  
                            FieldName = "Type",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                            IsReadonly = true,
                            ValueDescription = new StringValueDescription
                            {
                                ToolTip = "Namnet på regelmodellen.",
                                Label = "Regelmodellnamn",
                                Hidden = true,
                                Nullable = false,
                                DefaultValue = new TSString("defaultValue"),
                                MinLen = 0,
                                MaxLen = 4000
                            }
                        },
                       new SimpleClientEditorFieldDescription 
                        {     
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.ContractRule",  
                            FieldName = "IsActive",
                            FieldName_IsSpecified = "IsActiveSpecified",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                            ValueDescription = new BoolValueDescription
                            {
                                Label = "Regeln är aktiv", // Editors label
                                LabelTextId = "Text_Editor_Active", // Editors textId
                                ToolTip = "Anger att regeln används vid beräkningar.",
                                ToolTipTextId = "Text_Editor_ToolTipActive",
                                Default = new TSBool(false) 
                            }
                        },
                        ruleConfigEditor == null ?
                        new SimpleClientEditorFieldDescription 
                        { 
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.ContractRule",
                            FieldName = "Options",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                            ValueDescription = new StringValueDescription
                            {
                                ToolTip = "toolTip",
                                Label = "Regelinställningar",
                                Hidden = true,
                                Nullable = false,
                                DefaultValue = new TSString("defaultValue"),
                                MinLen = 0,
                                MaxLen = 4000
                            }
                        } :
                        new SimpleClientEditorFieldDescription 
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.ContractRule",
                                FieldName = "Options",
                                FieldName_ReferenceMapCollection = "References",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "Options",
                                GetChildValues = delegate(Object rule)
                                {
                                    // Builds the Options child list; it holds at most one element,
                                    // the deserialized configuration.
                                    var ret = new List<Object>();
                                    // A null Options yields an empty list, so the child editor
                                    // starts with no configuration object.
                                    if (((ContractRule)rule).Options != null)
                                    {
                                        // The stored Options string is turned into the
                                        // configuration object by the same editor that edits it,
                                        // which keeps the string format private to that editor.
                                        Object obj = (Object)ruleConfigEditor.Deserialize(((ContractRule)rule).Options);
                                        // Single element: Options stores one serialized
                                        // configuration, which matches One2Many = false in the
                                        // detailed child editors below.
                                        ret.Add(obj);
                                    }
                                    // The list is rebuilt on every call, so edits come back only
                                    // through SetChildValue.
                                    return ret;
                                },
                                SetChildValue = delegate(object rule)
                                {
                                    // A null child yields an empty string, so Options is stored as
                                    // "" rather than null after saving an empty configuration.
                                    var str = string.Empty;
                                    // Only a present configuration object is serialized.
                                    if (rule != null)
                                    {
                                        // Reverse of GetChildValues: the configuration editor
                                        // turns its object back into the text stored in Options.
                                        Object obj = ruleConfigEditor.Serialize(rule);
                                        // The cast requires Serialize to return a string; any
                                        // other type throws InvalidCastException here.
                                        str = (string)obj;

                                    }
                                    // The returned string becomes the new Options value.
                                    return str;
                                },
                                ChildEditor = ruleConfigEditor,
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection()
                                }
                            },
                        contractRuleIntervaleEditor == null ? null :
                        new SimpleClientEditorFieldDescription
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.ContractRule",
                            FieldName = "RuleInterval",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                            KeyValueList = "RuleInterval",
                            GetChildValues = delegate(Object rule)
                            {
                                // Wraps each stored interval so the list editor has a numeric key
                                // per row.
                                var ret = new List<Object>();
                                // A null RuleInterval collection gives an empty list instead of
                                // failing in the loop.
                                if (((ContractRule)rule).RuleInterval != null)
                                {
                                    // Numbering restarts at 1 on every call, so ids follow list
                                    // position: three intervals get 1, 2 and 3, and removing the
                                    // first renumbers the others 1 and 2.
                                    var num = 1;
                                    // Intervals are wrapped in their stored order, so each dummyId
                                    // matches the interval's position.
                                    foreach (var ri in ((ContractRule)rule).RuleInterval)
                                        ret.Add(new ContractRuleIntervalWithId
                                            {
                                                dummyId = num++,
                                                ContractRuleInterval = ri
                                            });
                                }
                                // The list is rebuilt from the rule each time it is read.
                                return ret;
                            },
                            SetChildValue = delegate(object config)
                            {
                                // Unwraps an edited row back to the bare interval; the dummyId is
                                // dropped, so it never reaches the stored rule.
                                var ci = config as ContractRuleIntervalWithId;
                                // A config that is not a ContractRuleIntervalWithId makes ci null,
                                // and the property access throws.
                                return ci.ContractRuleInterval;
                            },

                            ChildEditor = contractRuleIntervaleEditor,
                            ValueDescription = new ReferenceValueDescription
                            {
                                Hidden = true,
                                Predicate = new PredicateCollection()
                            }
                        }
                    }
                }
            };

            // Four cases: with no child editors the list is empty; with only the interval editor
            // it holds one one-to-many RuleInterval entry; with both it holds Options (one-to-one)
            // first and then RuleInterval; the final branch is reached only when just the
            // configuration editor is given and holds Options alone.
            editor.DetailedChildEditors = ruleConfigEditor == null && contractRuleIntervaleEditor == null
                ? new List<ReferenceValueDescription>()
                : ruleConfigEditor == null && contractRuleIntervaleEditor != null
                    ? new List<ReferenceValueDescription>
                        {
                            new ReferenceValueDescription {
                                // Intervals are always addressed through this fixed URI rather
                                // than the passed editor's ComponentUri; the same URI is repeated
                                // in the two-editor case.
                                Uri = "LanvoTo.zalnebex.se/RubberBand/ContractRuleInterval",
                                KeyValueList = "RuleInterval",
                                One2Many = true,
                                Predicate = new PredicateCollection()
                                }
                        }
                    : ruleConfigEditor != null && contractRuleIntervaleEditor != null
                        ? new List<ReferenceValueDescription>
                        {
                            new ReferenceValueDescription {
                                // The configuration child is addressed by the configuration
                                // editor's own URI, so each rule type's configuration editor needs
                                // its own ComponentUri.
                                Uri = ruleConfigEditor.ComponentUri,
                                KeyValueList = "Options",
                                One2Many = false,
                                Predicate = new PredicateCollection()
                                },
                            new ReferenceValueDescription {
                                Uri = "LanvoTo.zalnebex.se/RubberBand/ContractRuleInterval",
                                KeyValueList = "RuleInterval",
                                One2Many = true,
                                Predicate = new PredicateCollection()
                                }
                        }

                    : new List<ReferenceValueDescription>
                        {
                            new ReferenceValueDescription {
                                // Same Options entry as in the two-editor case, used when no
                                // interval editor is given.
                                Uri = ruleConfigEditor.ComponentUri,
                                KeyValueList = "Options",
                                One2Many = false,
                                Predicate = new PredicateCollection()
                                }
                        };

            // Child editing is described entirely through DetailedChildEditors and each field's
            // ChildEditor, so this list stays empty.
            editor.ChildEditors = new List<ReferenceValueDescription>(); // empty here

            // filling the action list
            editor.ActionList = new List<ActionDescription>
			{
			    new ActionDescription
				{
				    // Save, delete and "new from" all set ActOnPreloaded; the "new from" predicate
				    // list names RuleInterval only when the interval field exists, keeping it in
				    // step with the field list above.
				    Label = "Spara",  //Action label if shown in GUI
					LabelTextId = "Text_Editor_Save", //Action label text resource
					Group = ActionDescription.ActionGroup.Save, // if shown as button, which group it should be in
					ActOnPreloaded = true
				},
			    new ActionDescription
				{
				    Label = "Ta bort",
					LabelTextId = "Text_Editor_Delete",			
					Group = ActionDescription.ActionGroup.Delete,			
					ActOnPreloaded = true
				},

			    new ActionDescription
				{
				    Label = "Ny regel från...",
					LabelTextId = "Text_Editor_NewFrom", 		
					Group = ActionDescription.ActionGroup.SpecialShowDialog,	
					ActOnPreloaded = true,
					CustomPredicates = contractRuleIntervaleEditor != null
                       ? new List<string> { "Id", "Name", "Type", "IsActive", "Options", "RuleInterval" }
                       : new List<string> { "Id", "Name", "Type", "IsActive", "Options" }
				},
			};
            // The caller receives whatever CreateItemDescription returns for the fully filled
            // editor; RuleControlBase.setup then sets DefaultTextDomain on that result and wraps
            // it in a SimpleClientInterface.
            return editor.CreateItemDescription();

        }
    }
    /// <summary>
    /// Ett interface som implementeras av regelkontroller för att tillhandahålla regeleditorn
    /// </summary>
    public interface IRuleEditor
    {
        /// <summary>
        /// RuleControlBase answers with the editor built in setup, so it is null until setup has
        /// run.
        /// </summary>
        SimpleClientEditor GetEditor();

    }


}
