/*
 * Describes the client-side editor for the rule configuration. It has a caption, a settings group
 * holding the hidden id, the header description and the hidden interval rule list, a detail link
 * to the interval rule editor, and a save action. Three shared delegates supply the item name, the
 * default values for a new configuration, and the child interval rules the list field shows. Field
 * names and resource type names are strings that must match the public fields and full type names
 * of the configuration classes. A second class lazily loads the resource manager for the rule's
 * enum texts.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using PRITANEX.Localization;
using System.Resources;
using LanvoTo.Items.Rubberband;


namespace LanvoTo.Rule.Automatic.Attest
{
    public class AutomaticAttestRuleEditor
    {
        /// <summary>
        /// Shared by every editor built by Create. The item name is the same fixed text whatever
        /// the data.
        /// </summary>
        static ToItemName mappingName = new ToItemName((data) => { return new TSString("Schemintervall avvikelseattest"); });
        /// <summary>
        /// A new configuration gets dummyId 1 and a placeholder description. When called with any
        /// non-null data, it throws.
        /// </summary>
        static NewDefaultValues newDefaultValues = new NewDefaultValues((object data) => { if (data == null) { return new RuleConfiguration { dummyId = 1, Header = new ConfigurationHeader { Description = "<Beskrivning>" } }; } throw new NotImplementedException(); });
        /// <summary>
        /// Casts the data to RuleConfiguration and copies its interval rules into a new list. It
        /// returns an empty list when IntervalRules is null.
        /// </summary>
        static GetChildValues childValues = new GetChildValues((data) => { var result = new List<object>(); if (!ReferenceEquals(((RuleConfiguration)data).IntervalRules, null)) { foreach (var c in ((RuleConfiguration)data).IntervalRules) { result.Add(c); } } return result; });

        public SimpleClientEditor Create(string uriEditor, SimpleClientEditor intervalRuleEditor)
        {
            // Registers the three configuration types with RegistrateExtraTypes on every call to
            // Create.
            RegistrateExtraTypes.Registrate(new Type[]{ typeof(RuleConfiguration),
                                                        typeof(ConfigurationHeader),
                                                        typeof(IntervalRule) });

            // CreateItemDescription turns the filled-in description into the SimpleClientEditor
            // returned to the caller.
            return new SimpleClientEditor()
            {
				Menu = "Avvikelseattest villkor schemaintervall" ,
                ComponentUri = uriEditor,
                Caption = "Schemaintervall avvikelseattest",
                CaptionTextId = "Text_Editor_RuleConfiguration_Caption" ,
                DescriptionName = new StringValueDescription() ,
                ItemName = mappingName,
                NewDefaultValues = newDefaultValues ,
                ResourceTypeName = "LanvoTo.Rule.Automatic.Attest.RuleConfiguration",
                
				FieldGroupList = new List<SimpleClientEditorFieldGroup> 
				{
					new SimpleClientEditorFieldGroup
					{
						// A single group, expanded by default, holds all three fields.
						GroupName = "Inställningar avvikelseattest" ,
						GroupNameTextId = "Text_Editor_RuleConfiguration_GroupName" ,
						ToolTip = "",
						Collapsed =false,

						FieldList = new List<SimpleClientEditorFieldDescription>
						{
							new SimpleClientEditorFieldDescription
							{
                                // The dummyId field is hidden and flagged as the identity of the
                                // configuration item.
                                ResourceTypeName = "LanvoTo.Rule.Automatic.Attest.RuleConfiguration",
								FieldName = "dummyId",
								TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",

								ValueDescription = new Int32ValueDescription { Hidden = true,  IsIdentity = true }
							},

							new SimpleClientEditorFieldDescription			// Header
							{
                                ResourceTypeName = "LanvoTo.Rule.Automatic.Attest.RuleConfiguration",
								FieldName = "Header.Description",
								TSValueTypeName = "PRITANEX.Shared.Items.TSString",										

								ValueDescription = new StringValueDescription ()
								{
									Label = "Beskrivning",
									MaxLen = 1024,
									MinLen = 0,
									Nullable = true ,
									ToolTip = "Skriv en text som ger bra stöd för minnet!",

									LabelTextId = "Text_Editor_RuleConfiguration_Header_Description" ,
									ToolTipTextId = "Text_Editor_RuleConfiguration_Header_Description_Tooltip" 
								}
							},


							new SimpleClientEditorFieldDescription			// IntervalRules
							{
                                ResourceTypeName = "LanvoTo.Rule.Automatic.Attest.RuleConfiguration",
								FieldName = "IntervalRules",
								TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",

								KeyValueList = "IntervalRules" ,

								GetChildValues = childValues ,
								ChildEditor = intervalRuleEditor,

								ValueDescription = new ReferenceValueDescription { Hidden = true, Predicate = new PredicateCollection()  }
							}

						}
					}
				},


				// zero or more childs
				DetailedChildEditors = new List<ReferenceValueDescription>
				{
					new ReferenceValueDescription
					{
						// Points at the interval editor passed to Create. It uses the same
						// KeyValueList as the IntervalRules field, linking one configuration to
						// many interval rules.
						Uri = intervalRuleEditor.ComponentUri,
						KeyValueList = "IntervalRules" ,
						One2Many = true,
						Predicate = new PredicateCollection()
					}
				},

				
				// buttons
				ActionList = new List<ActionDescription>
				{
					new ActionDescription					// save
					{
						Label = "Spara",
						LabelTextId = "Text_Editor_RuleConfiguration_Save" ,
						ActOnPreloaded = true ,
						Group = ActionDescription.ActionGroup.Action_Group_Save
					}
				}

            }.CreateItemDescription();
        }
    }

	// text & language
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	public class AutomaticAttestRuleEnumsTxt {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal AutomaticAttestRuleEnumsTxt() {
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager {
			get {
				// The manager is created on the first read and cached in resourceMan. Its base
				// name must match the embedded resource name for lookups to find the enum texts.
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LanvoTo.Rule.Automatic.Attest.AutomaticAttestRuleEnumsTxt", typeof(AutomaticAttestRuleEnumsTxt).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
	}
}
