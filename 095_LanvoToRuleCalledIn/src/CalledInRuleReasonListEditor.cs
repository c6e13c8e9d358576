/*
 * Builds the client-side editor description for the called-in rule's registration reason codes.
 * Create registers the rule's item types, then gives a new SimpleClientEditor its caption, naming
 * and default-value delegates, one field group and New/Save/Delete actions. It returns what
 * CreateItemDescription produces from that editor. Each call starts from a fresh editor object.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;


namespace LanvoTo.Rule.CalledIn
{
	public class CalledInRuleReasonListEditor
	{
		private static ToItemName _ti;
		private static NewDefaultValues _dv;

		public SimpleClientEditor Create( string uriEditor )
		{
			// The configuration, header, reason and map types are passed as one set on every call.
			// This happens before any field description that refers to them is built.
			RegistrateExtraTypes.Registrate( new Type[]{
														typeof(CalledInRuleConfiguration),
														typeof(CalledInRuleConfigurationHeader),
														typeof(CalledInRuleRegistrationReason),
														typeof(CalledInRuleMap)
													} );

			SimpleClientEditor ret;
			
			SimpleClientEditor c = new SimpleClientEditor();
			c.ComponentUri = uriEditor;
			
			// Each piece of display text is set twice: the plain Swedish text and a matching text
			// id. The same pairing is used for every label, tooltip, group name and action below.
			c.Caption = "Orsakskoder";
			c.CaptionTextId = "Text_Editor_CalledInRuleRegistrationReason_Caption";
			c.DescriptionName = new StringValueDescription();
			// The argument is ignored, so every item gets the same fixed name whatever reason it
			// holds.
			c.ItemName = delegate( object r  )
							{
								return new PRITANEX.Shared.Items.TSString( "Orsakskoder" );
							};

			// Receives an existing item, blanks its reasonId so a new entry starts with no reason
			// chosen, and returns that same object. Because of the as cast, the argument has to be
			// a CalledInRuleRegistrationReason.
			c.NewDefaultValues = delegate( object r )
									{
										CalledInRuleRegistrationReason arc = r as CalledInRuleRegistrationReason;
										arc.reasonId = null;
										return arc;
									};

			// This is the same fully qualified type name that each field's ResourceTypeName
			// repeats below.
			c.ResourceTypeName = "LanvoTo.Rule.CalledIn.CalledInRuleRegistrationReason";
			c.FieldGroupList = new List<SimpleClientEditorFieldGroup>
							   {
								   new SimpleClientEditorFieldGroup
								   {
									   GroupName = "Inställelse orsakskoder",
									   GroupNameTextId = "Text_Editor_CalledInRuleRegistrationReason_GroupName",
									   Collapsed = false,
									   FieldList = new List<SimpleClientEditorFieldDescription>
													{
														
														new SimpleClientEditorFieldDescription
														{
															// The identity field is marked Hidden, so it carries
															// the row's key without being shown. The reasonId
															// reference after it is Nullable = false, and its
															// Predicate relates reasonId to the Id of the list
															// at Uri.
															ResourceTypeName = "LanvoTo.Rule.CalledIn.CalledInRuleRegistrationReason",
															FieldName = "dummyId",
															TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
															ValueDescription = new Int32ValueDescription
																	       	{
																	       		Hidden = true,
																	       		IsIdentity = true,
																	       	}
															
													    },
													    new SimpleClientEditorFieldDescription
													    {
													    	ResourceTypeName = "LanvoTo.Rule.CalledIn.CalledInRuleRegistrationReason",
															FieldName = "reasonId",
															FieldName_ReferenceMap = ReferenceMapCollection.RegistrationReasonMap,
															TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
															ValueDescription = new ReferenceValueDescription
																	       	{
																	       		Label = "Orsakskod",
																	       		Nullable = false,
																	       		Predicate = new PredicateCollection( new Relation( "reasonId", "Id" ) ),
																	       		ToolTip = "Orsakskod",
																	       		Uri = "LanvoTo.zalnebex.se/RubberBand/RegistrationReasonList",
																				
																	       		LabelTextId = "Text_Editor_CalledInRuleRegistrationReason_ReasonId",
																				ToolTipTextId = "Text_Editor_CalledInRuleRegistrationReason_ReasonId_ToolTip"
																	       	}
											    	}
													}
								   }
							   };
										
			// The three actions all set ActOnPreloaded and differ only in label and ActionGroup,
			// giving one action each for New, Save and Delete.
			c.ActionList = new List<ActionDescription>
						   {
						   		new ActionDescription{ Label = "Ny orsakskod",
						   							   LabelTextId = "Text_Editor_CalledInRuleRegistrationReason_New",
						   							   ActOnPreloaded = true,
						   							   Group = ActionDescription.ActionGroup.New},
						   		new ActionDescription{ Label = "Spara",
						   							   LabelTextId = "Text_Editor_CalledInRuleRegistrationReason_Save",
						   							   ActOnPreloaded = true,
						   							   Group = ActionDescription.ActionGroup.Save},
						   		new ActionDescription{ Label = "Ta bort",
						   							   LabelTextId = "Text_Editor_CalledInRuleRegistrationReason_Delete",
						   							   ActOnPreloaded = true,
						   							   Group = ActionDescription.ActionGroup.Delete}
						   };
			// The result of CreateItemDescription is returned, not the editor c itself.
			ret = c.CreateItemDescription();

			return ret;
		}
	}
}
