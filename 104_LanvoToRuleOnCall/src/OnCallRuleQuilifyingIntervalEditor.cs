/*
 * Builds the editor description for one DisqualifyingInterval row: a hidden identity, a
 * non-nullable interval-type reference, and save, new and delete actions in one expanded group.
 * Create registers four types, fills a SimpleClientEditor template whose NewDefaultValues resets a
 * passed-in row, and returns what CreateItemDescription makes of it. The result fits the
 * qualifyingIntervalEditor parameter of OnCallRuleEditor.Create, which uses it as the
 * DisqualifyingIntervals field's ChildEditor. When both child editors are given, that method also
 * reads its ComponentUri.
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
	public class OnCallRuleQuilifyingIntervalEditor
	{
		/// <summary>
		/// uriEditor becomes ComponentUri, the value OnCallRuleEditor.Create reads for its
		/// "DisqualifyingIntervals" DetailedChildEditors entry when this editor is passed as
		/// qualifyingIntervalEditor.
		/// </summary>
		public SimpleClientEditor Create(string uriEditor)
		{

			SimpleClientEditor editor;

			#region Definition

			// The same four types OnCallRuleEditor.Create registers, one single-element array per
			// call.
			RegistrateExtraTypes.Registrate(new Type[] {typeof (OnCallRuleConfiguration)});
			RegistrateExtraTypes.Registrate(new Type[] {typeof (OnCallRuleConfigurationHeader)});
			RegistrateExtraTypes.Registrate(new Type[] {typeof (DisqualifyingInterval)});
			RegistrateExtraTypes.Registrate(new Type[] {typeof (OnCallRuleInterval)});

			SimpleClientEditor toReturn = new SimpleClientEditor
			                              	{
			                              		ComponentUri = uriEditor,
			                              		Caption = "Kvalificerande intervall",
			                              		CaptionTextId = "Text_Editor_QualifyingInterval_Caption",
			                              		DescriptionName = new StringValueDescription(),
			                              		ItemName =
			                              			delegate(object r) { return new TSString("Kvalificerande intervall"); },
			                              		NewDefaultValues = delegate(object r)
			                              		                   	{
			                              		                   		// The row is passed in and changed in place. r must
			                              		                   		// be a DisqualifyingInterval, since for null or any
			                              		                   		// other type the as-cast gives null and the next
			                              		                   		// line throws NullReferenceException. It resets
			                              		                   		// dummyId to 0 and IntervalSubTypeId to null, so an
			                              		                   		// instance arriving with dummyId 7 comes back as the
			                              		                   		// same object with 0 and no interval type.
			                              		                   		DisqualifyingInterval di = r as DisqualifyingInterval;
			                              		                   		di.dummyId = 0;
			                              		                   		di.IntervalSubTypeId = null;
			                              		                   		return di;
			                              		                   	},
			                              		ResourceTypeName = "LanvoTo.Rule.OnCall.DisqualifyingInterval",
			                              		FieldGroupList = new List
			                              			<SimpleClientEditorFieldGroup>
			                              			{
			                              				// One expanded group with two fields, the identity
			                              				// and the interval-type reference.
			                              				new SimpleClientEditorFieldGroup
			                              					{
			                              						GroupName = "Kvalificerande intervall för beredskap",
			                              						GroupNameTextId = "Text_Editor_QualifyingInterval_GroupName",
			                              						Collapsed = false,
			                              						FieldList = new List<SimpleClientEditorFieldDescription>
			                              						            	{
			                              						            		new SimpleClientEditorFieldDescription
			                              						            			{
			                              						            				// The string names DisqualifyingInterval, matching
			                              						            				// the editor's own ResourceTypeName and the cast in
			                              						            				// NewDefaultValues. dummyId is hidden and
			                              						            				// IsIdentity, and a new row starts at 0 because of
			                              						            				// the reset above.
			                              						            				ResourceTypeName =
			                              						            					"LanvoTo.Rule.OnCall.DisqualifyingInterval",
			                              						            				FieldName = "dummyId",
			                              						            				TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
			                              						            				ValueDescription =
			                              						            					new Int32ValueDescription
			                              						            						{Hidden = true, IsIdentity = true}
			                              						            			},
			                              						            		new SimpleClientEditorFieldDescription
			                              						            			{
			                              						            				ResourceTypeName =
			                              						            					"LanvoTo.Rule.OnCall.DisqualifyingInterval",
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
			                              						            							// A TSRef field through ScheduleIntervalTypeMap with
			                              						            							// a Relation from "IntervalSubTypeId" to "Id" and
			                              						            							// One2Many set. It is declared non-nullable, unlike
			                              						            							// the same field in the interval editor. A new row
			                              						            							// still starts with null from NewDefaultValues, so a
			                              						            							// value has to be picked before the row meets this
			                              						            							// declaration.
			                              						            							Label =
			                              						            								"Intervall",
			                              						            							One2Many =
			                              						            								true,
			                              						            							Nullable = false,
			                              						            							Predicate =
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
			                              						            								"Text_Editor_QualifyingInterval_IntervalSubTypeId",
			                              						            							ToolTipTextId
			                              						            								=
			                              						            								"Text_Editor_QualifyingInterval_IntervalSubTypeId_ToolTip"
			                              						            						}
			                              						            			}
			                              						            	}
			                              					}
			                              			},
			                              		ActionList = new List<ActionDescription>
			                              		             	{
			                              		             		new ActionDescription
			                              		             			{
			                              		             				// Same three actions as the interval editor, all
			                              		             				// with ActOnPreloaded: ..._Save in group Second,
			                              		             				// ..._New in First and ..._Delete in Fifth, each
			                              		             				// with its own QualifyingInterval text id.
			                              		             				Label = "Spara",
			                              		             				LabelTextId = "Text_Editor_QualifyingInterval_Save",
			                              		             				ActOnPreloaded = true,
			                              		             				Group = ActionDescription.ActionGroup.Second
			                              		             			},
			                              		             		new ActionDescription
			                              		             			{
			                              		             				Label = "Nytt intervall",
			                              		             				LabelTextId =
			                              		             					"Text_Editor_QualifyingInterval_New",
			                              		             				ActOnPreloaded = true,
			                              		             				Group = ActionDescription.ActionGroup.First
			                              		             			},
			                              		             		new ActionDescription
			                              		             			{
			                              		             				Label = "Ta bort",
			                              		             				LabelTextId =
			                              		             					"Text_Editor_QualifyingInterval_Delete",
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
