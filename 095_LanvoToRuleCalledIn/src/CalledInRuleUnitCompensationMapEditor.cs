/*
 * Builds the client editor description that links overtime schedule intervals to per-unit
 * compensation for the called-in rule. Create registers the rule's item types and sets the
 * caption, item name and a default-values delegate on a new SimpleClientEditor. It then adds one
 * group of six fields and New/Save/Delete actions, and returns CreateItemDescription's result. The
 * fields pair two schedule interval references with a standard-interval enum, an optional unit
 * account and a required reason code.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Rule.CalledIn
{
	public class CalledInRuleUnitCompensationMapEditor
	{
		private static ToItemName _ti;
		private static NewDefaultValues _dv;

		public SimpleClientEditor Create( string uriEditor )
		{
			// This set registers CalledInUnitCompensationMap where the reason list editor
			// registers CalledInRuleMap. The other three types are the same in both.
			RegistrateExtraTypes.Registrate( new Type[]{
														typeof(CalledInRuleConfiguration),
														typeof(CalledInRuleConfigurationHeader),
														typeof(CalledInRuleRegistrationReason),
														typeof(CalledInUnitCompensationMap)
													} );

			SimpleClientEditor ret;
			
			SimpleClientEditor c = new SimpleClientEditor();
			c.ComponentUri = uriEditor;
			
			// ItemName below returns this same caption text as a fixed string.
			c.Caption = "Koppling mellan övertidsintervall och styckeersättning";
			c.CaptionTextId = "Text_Editor_CalledInUnitCompensationMap_Caption";
			c.DescriptionName = new StringValueDescription();
			// The argument is ignored, so every item shows the same name regardless of its
			// contents.
			c.ItemName = delegate( object r  )
							{
								return new PRITANEX.Shared.Items.TSString( "Koppling mellan övertidsintervall och styckeersättning" );
							};

			// Receives an existing map and clears its id, both interval references and the unit
			// account, then returns the same object. reasonId and ScheduleStandardInterval are
			// left untouched, so a new item keeps the passed item's reason and standard interval.
			// Because of the as cast, the argument has to be a CalledInUnitCompensationMap.
			c.NewDefaultValues = delegate( object r )
									{
										CalledInUnitCompensationMap uc = r as CalledInUnitCompensationMap;
										uc.dummyId = null; // Needed for clearing server id
										uc.intervalSubTypeIdOvertime = null;
										uc.accountIdUnit = null;
										// This uses the same lowercase-t spelling,
										// intervalSubtypeIdExtra, as the FieldName string in the
										// field list.
										uc.intervalSubtypeIdExtra = null;
										return uc;
									};

			c.ResourceTypeName = "LanvoTo.Rule.CalledIn.CalledInUnitCompensationMap";
			// The two interval fields share ScheduleIntervalTypeMap and the same Uri, and differ
			// only in field name and texts. The ScheduleStandardInterval entry takes both its
			// Values and its ValueIdentifiers from LocalizedEnum over
			// ScheduleStandardIntervalType, so display names and identifiers come from the same
			// enum type.
			c.FieldGroupList = new List<SimpleClientEditorFieldGroup>
							   {
								   new SimpleClientEditorFieldGroup
								   {
									   // The fields run in this order: hidden identity, overtime
									   // interval, extra-unit interval, standard interval enum,
									   // unit account, reason. The interval and account references
									   // set One2Many. Only accountIdUnit is Nullable = true; the
									   // enum and reasonId are Nullable = false, and the two
									   // interval fields leave Nullable unset. Each reference's
									   // Predicate relates its own field name to the Id of the
									   // list named by its Uri.
									   GroupName = "Inställelseintervall",
									   GroupNameTextId = "Text_Editor_CalledInUnitCompensationMap_GroupName",
									   Collapsed = false,
									   FieldList = new List<SimpleClientEditorFieldDescription>
													{
														
														new SimpleClientEditorFieldDescription
														{
															// The identity field is marked Hidden, so the key
															// travels with the row without being displayed.
															ResourceTypeName = "LanvoTo.Rule.CalledIn.CalledInUnitCompensationMap",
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
													    	ResourceTypeName = "LanvoTo.Rule.CalledIn.CalledInUnitCompensationMap",
															FieldName = "intervalSubTypeIdOvertime",
															FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
															TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
															ValueDescription = new ReferenceValueDescription
																	       	{
																	       		Label = "Schemaintervall övertid",
																	       		One2Many = true,
																	       		Predicate = new PredicateCollection( new Relation( "intervalSubTypeIdOvertime", "Id" ) ),
																	       		ToolTip = "Intervall",
																	       		Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
																	       		

																	       		LabelTextId = "Text_Editor_CalledInUnitCompensationMap_IntervalSubTypeIdOvertime",
																				ToolTipTextId = "Text_Editor_CalledInUnitCompensationMap_IntervalSubTypeIdOvertime_ToolTip"
																				
																	       	}
											    	},
											    	new SimpleClientEditorFieldDescription
													{
														ResourceTypeName = "LanvoTo.Rule.CalledIn.CalledInUnitCompensationMap",
														FieldName = "intervalSubtypeIdExtra",
														FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
														TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
														ValueDescription = new ReferenceValueDescription
																       	{
																       		Label = "Schemaintervall för enhetsinställelse",
																       		One2Many = true,
																       		Predicate = new PredicateCollection( new Relation( "intervalSubtypeIdExtra", "Id" ) ),
																       		ToolTip = "Intervall",
																       		Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
																       		

																       		LabelTextId = "Text_Editor_CalledInUnitCompensationMap_IntervalSubtypeIdExtra",
																			ToolTipTextId = "Text_Editor_CalledInUnitCompensationMap_IntervalSubtypeIdExtra_ToolTip"
																       	}
											    	},
											    	new SimpleClientEditorFieldDescription
													{
														ResourceTypeName = "LanvoTo.Rule.CalledIn.CalledInUnitCompensationMap",
														FieldName = "ScheduleStandardInterval",
														TSValueTypeName = "PRITANEX.Shared.Items.TSEnum",
														ValueDescription = new EnumValueDescription
																       	{
																       		ToolTip = "Standardintervalltyp",
																       		Label = "Standardintervalltyp",
																       		Hidden = false,
																       		Nullable = false,
																			Values = new List<string>(LocalizedEnum.GetNames( typeof(ScheduleStandardIntervalType) )),
																			ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers( typeof(ScheduleStandardIntervalType) )),
																       		
																       		LabelTextId = "Text_Editor_CalledInUnitCompensationMap_ScheduleStandardInterval",
																			ToolTipTextId = "Text_Editor_CalledInUnitCompensationMap_ScheduleStandardInterval_ToolTip"
																       	}
											    	},
											    	new SimpleClientEditorFieldDescription
													{
														ResourceTypeName = "LanvoTo.Rule.CalledIn.CalledInUnitCompensationMap",
														FieldName = "accountIdUnit",
														FieldName_ReferenceMap = ReferenceMapCollection.AccountMap,
														TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
														ValueDescription = new ReferenceValueDescription
																       	{
																       		Label = "Enhetskonto",
																       		Nullable = true,
																       		One2Many = true,
																       		Predicate = new PredicateCollection( new Relation( "accountIdUnit", "Id" ) ),
																       		ToolTip = "Konto",
																       		Uri = "LanvoTo.zalnebex.se/RubberBand/UnitAccountRegister",
																       		

																       		LabelTextId = "Text_Editor_CalledInUnitCompensationMap_AccountIdUnit",
																			ToolTipTextId = "Text_Editor_CalledInUnitCompensationMap_AccountIdUnit_ToolTip"
																       	}
											    	},
													new SimpleClientEditorFieldDescription
													{
														ResourceTypeName = "LanvoTo.Rule.CalledIn.CalledInUnitCompensationMap",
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
																					
																       		LabelTextId = "Text_Editor_CalledInUnitCompensationMap_ReasonId",
																			ToolTipTextId = "Text_Editor_CalledInUnitCompensationMap_ReasonId_ToolTip"
																       	}
											    	}
													}
								   }
							   };
										
			// The three actions all set ActOnPreloaded and differ only in label and ActionGroup,
			// giving one action each for New, Save and Delete.
			c.ActionList = new List<ActionDescription>
						   {
						   		new ActionDescription{ Label = "Nytt schemintervall för inställelse",
						   							   LabelTextId = "Text_Editor_CalledInUnitCompensationMap_New",
						   							   ActOnPreloaded = true,
						   							   Group = ActionDescription.ActionGroup.New},
						   		new ActionDescription{ Label = "Spara",
						   							   LabelTextId = "Text_Editor_CalledInUnitCompensationMap_Save",
						   							   ActOnPreloaded = true,
						   							   Group = ActionDescription.ActionGroup.Save},
						   		new ActionDescription{ Label = "Ta bort",
						   							   LabelTextId = "Text_Editor_CalledInUnitCompensationMap_Delete",
						   							   ActOnPreloaded = true,
						   							   Group = ActionDescription.ActionGroup.Delete}
						   };
			// The result of CreateItemDescription is returned, not the editor c itself.
			ret = c.CreateItemDescription();

			return ret;
		}
	}
}
