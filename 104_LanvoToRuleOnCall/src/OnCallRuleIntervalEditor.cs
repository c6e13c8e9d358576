/*
 * Builds the editor description for a single OnCallRuleInterval row: one expanded group with a
 * hidden identity and an interval-type reference, plus save, new and delete actions. Create
 * registers the configuration, header and interval types, then fills a SimpleClientEditor template
 * whose NewDefaultValues resets a passed-in interval. It returns the result of
 * CreateItemDescription. That result is a SimpleClientEditor, the type OnCallRuleEditor.Create
 * takes as intervalEditor for the Intervals field's ChildEditor.
 */
#region

using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

using LanvoTo.Rule.OnCall;

#endregion

namespace LanvoTo.Rule.OnCall
{
	/// <summary>
	/// Has no fields; each Create call builds a new description from uriEditor alone.
	/// </summary>
	public class OnCallRuleIntervalEditor
	{
		/// <summary>
		/// uriEditor becomes ComponentUri. OnCallRuleEditor.Create reads ComponentUri from the
		/// editor it receives as intervalEditor for its "Intervals" DetailedChildEditors entry.
		/// </summary>
		public SimpleClientEditor Create(string uriEditor)
		{

			SimpleClientEditor editor;

			#region Definition

			// Registers the configuration and its header along with OnCallRuleInterval, but not
			// DisqualifyingInterval, which no field here refers to.
			RegistrateExtraTypes.Registrate(new Type[] {typeof (OnCallRuleConfiguration)});
			RegistrateExtraTypes.Registrate(new Type[] {typeof (OnCallRuleConfigurationHeader)});
			RegistrateExtraTypes.Registrate(new Type[] {typeof (OnCallRuleInterval)});

			SimpleClientEditor toReturn = new SimpleClientEditor
			                              	{
			                              		ComponentUri = uriEditor,
			                              		Caption = "Beredskapsintervall",
			                              		CaptionTextId = "Text_Editor_OnCallRuleInterval_Caption",
			                              		DescriptionName = new StringValueDescription(),
			                              		ItemName = delegate(object r) { return new TSString("Beredskaps-intervall"); },
			                              		NewDefaultValues = delegate(object r)
			                              		                   	{
			                              		                   		// Expects the new row to be passed in and changes it
			                              		                   		// in place. r must be an OnCallRuleInterval, because
			                              		                   		// for null or any other type the as-cast gives null
			                              		                   		// and the next line throws NullReferenceException.
			                              		                   		// It clears IntervalSubTypeId so no interval type is
			                              		                   		// preselected, and it returns the same object.
			                              		                   		OnCallRuleInterval oi = r as OnCallRuleInterval;
			                              		                   		oi.IntervalSubTypeId = null;
			                              		                   		return oi;
			                              		                   	},
			                              		ResourceTypeName = "LanvoTo.Rule.OnCall.OnCallRuleInterval",
			                              		FieldGroupList = new List
			                              			<SimpleClientEditorFieldGroup>
			                              			{
			                              				// One expanded group with two fields, the identity
			                              				// and the interval-type reference.
			                              				new SimpleClientEditorFieldGroup
			                              					{
			                              						GroupName = "Villkor för beredskapsintervall",
			                              						GroupNameTextId = "Text_Editor_OnCallRuleInterval_GroupName",
			                              						Collapsed = false,
			                              						FieldList = new List<SimpleClientEditorFieldDescription>
			                              						            	{
			                              						            		new SimpleClientEditorFieldDescription
			                              						            			{
			                              						            				// Hidden and marked IsIdentity. Unlike the
			                              						            				// DisqualifyingInterval editor, NewDefaultValues
			                              						            				// here leaves dummyId as it was on the passed
			                              						            				// object.
			                              						            				ResourceTypeName =
			                              						            					"LanvoTo.Rule.OnCall.OnCallRuleInterval",
			                              						            				FieldName = "dummyId",
			                              						            				TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
			                              						            				ValueDescription =
			                              						            					new Int32ValueDescription
			                              						            						{Hidden = true, IsIdentity = true}
			                              						            			},
			                              						            		new SimpleClientEditorFieldDescription
			                              						            			{
			                              						            				ResourceTypeName =
			                              						            					"LanvoTo.Rule.OnCall.OnCallRuleInterval",
			                              						            				FieldName = "IntervalSubTypeId",
			                              						            				FieldName_ReferenceMap =
			                              						            					ReferenceMapCollection.
			                              						            					ScheduleIntervalTypeMap,
			                              						            				TSValueTypeName =
			                              						            					"PRITANEX.Shared.Items.TSRef",
			                              						            				ValueDescription =
			                              						            					new
			                              						            						ReferenceValueDescription
			                              						            						{
			                              						            							// A TSRef field resolved through
			                              						            							// ScheduleIntervalTypeMap, with a single Relation
			                              						            							// from "IntervalSubTypeId" to "Id" and One2Many set.
			                              						            							// Nullable is left unset here, while the
			                              						            							// DisqualifyingInterval editor sets it to false for
			                              						            							// its field of the same name.
			                              						            							Label =
			                              						            								"Intervall",
			                              						            							One2Many
			                              						            								= true,
			                              						            							Predicate
			                              						            								=
			                              						            								new
			                              						            									PredicateCollection
			                              						            									(
			                              						            										new
			                              						            											Relation
			                              						            											(
			                              						            											"IntervalSubTypeId",
			                              						            											"Id")),
			                              						            							ToolTip
			                              						            								=
			                              						            								"Intervall",
			                              						            							Uri =
			                              						            								"LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
			                              						            							LabelTextId
			                              						            								=
			                              						            								"Text_Editor_OnCallRuleInterval_IntervalSubTypeIdPlannedAttendance",
			                              						            							ToolTipTextId
			                              						            								=
			                              						            								"Text_Editor_OnCallRuleInterval_IntervalSubTypeIdPlannedAttendance_ToolTip"
			                              						            						}
			                              						            			}
			                              						            	}
			                              					}
			                              			},
			                              		ActionList = new List<ActionDescription>
			                              		             	{
			                              		             		new ActionDescription
			                              		             			{
			                              		             				// Three actions, all with ActOnPreloaded: the
			                              		             				// ..._Save action in group Second, ..._New in First
			                              		             				// and ..._Delete in Fifth. The rule editor itself
			                              		             				// carries only a save action.
			                              		             				Label = "Spara",
			                              		             				LabelTextId = "Text_Editor_OnCallRuleInterval_Save",
			                              		             				ActOnPreloaded = true,
			                              		             				Group = ActionDescription.ActionGroup.Second
			                              		             			},
			                              		             		new ActionDescription
			                              		             			{
			                              		             				Label = "Nytt intervall",
			                              		             				LabelTextId = "Text_Editor_OnCallRuleInterval_New",
			                              		             				ActOnPreloaded = true,
			                              		             				Group = ActionDescription.ActionGroup.First
			                              		             			},
			                              		             		new ActionDescription
			                              		             			{
			                              		             				Label = "Ta bort",
			                              		             				LabelTextId = "Text_Editor_OnCallRuleInterval_Delete",
			                              		             				ActOnPreloaded = true,
			                              		             				Group = ActionDescription.ActionGroup.Fifth
			                              		             			}
			                              		             	}
			                              	};

			// Converts the template once all fields and actions are set; the result, not toReturn,
			// is returned.
			editor = toReturn.CreateItemDescription();

			#endregion

			return editor;

		}
	}
}
