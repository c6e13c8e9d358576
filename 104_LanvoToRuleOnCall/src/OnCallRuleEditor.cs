/*
 * Builds the editor description for an on-call rule configuration from one call to Create. The
 * description has a hidden identity, the header's description text, the header's
 * planned-attendance interval reference, and two child lists, Intervals and
 * DisqualifyingIntervals, which are edited through the two child editors the caller passes in. The
 * four configuration types go to RegistrateExtraTypes.Registrate first, then a SimpleClientEditor
 * template is filled by an object initializer, and CreateItemDescription turns it into the editor
 * that is returned. Each child editor is used twice: as its list field's ChildEditor, and in
 * DetailedChildEditors by its ComponentUri, but the latter only when both editors are non-null.
 */
#region

using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

#endregion

namespace LanvoTo.Rule.OnCall
{
	/// <summary>
	/// Has no fields, so each Create call builds a fresh description from its three arguments
	/// alone.
	/// </summary>
	public class OnCallRuleEditor
	{
		/// <summary>
		/// uriEditor becomes this editor's ComponentUri. intervalEditor and
		/// qualifyingIntervalEditor become the ChildEditor of the Intervals and
		/// DisqualifyingIntervals fields. Passing null for either one empties DetailedChildEditors
		/// entirely, but that null still ends up as the matching field's ChildEditor.
		/// </summary>
		public SimpleClientEditor Create(string uriEditor, SimpleClientEditor intervalEditor,
		                                 SimpleClientEditor qualifyingIntervalEditor)
		{

			// Receives the result of CreateItemDescription; the toReturn template below is only
			// the input to that call and is never returned itself.
			SimpleClientEditor editor;

			#region Definition

			// One single-element array per call, covering the configuration, its header and both
			// interval kinds, before the description is built. The child editors' Create methods
			// pass overlapping sets of these types, so the same type can be passed more than once
			// when all three editors are created.
			RegistrateExtraTypes.Registrate(new Type[] {typeof (OnCallRuleConfiguration)});
			RegistrateExtraTypes.Registrate(new Type[] {typeof (OnCallRuleConfigurationHeader)});
			RegistrateExtraTypes.Registrate(new Type[] {typeof (OnCallRuleInterval)});
			RegistrateExtraTypes.Registrate(new Type[] {typeof (DisqualifyingInterval)});

			// The initializer holds the whole definition. Its delegates (ItemName,
			// NewDefaultValues, GetChildValues, SetChildValue) are stored rather than run here,
			// and none of them captures Create's arguments, so they behave the same whenever they
			// are later invoked.
			SimpleClientEditor toReturn = new SimpleClientEditor
			                              	{
			                              		ComponentUri = uriEditor,
			                              		Caption = "Beredskapsregel",
			                              		CaptionTextId = "Text_Editor_OnCallRuleConfiguration_Caption",
			                              		DescriptionName = new StringValueDescription(),
			                              		ItemName = delegate(object r) { return new TSString("Regelinställning"); },
			                              		NewDefaultValues = delegate(object r)
			                              		                   	{
			                              		                   		// Defaults are produced only for a null argument.
			                              		                   		// The result is a configuration with dummyId 1, a
			                              		                   		// header with the placeholder description and no
			                              		                   		// planned-attendance interval, and empty rather than
			                              		                   		// null Intervals and DisqualifyingIntervals arrays,
			                              		                   		// so a new rule starts with zero child rows.
			                              		                   		if (r == null)
			                              		                   		{
			                              		                   			return new OnCallRuleConfiguration
			                              		                   			       	{
			                              		                   			       		dummyId = 1,
			                              		                   			       		Header = new OnCallRuleConfigurationHeader
			                              		                   			       		         	{
			                              		                   			       		         		Description = "<Beskrivning>",
			                              		                   			       		         		IntervalSubTypeIdPlannedAttendance = null
			                              		                   			       		         	},
			                              		                   			       		Intervals = new OnCallRuleInterval[]
			                              		                   			       		            	{
			                              		                   			       		            	},
			                              		                   			       		DisqualifyingIntervals = new DisqualifyingInterval[]
			                              		                   			       		                     	{
			                              		                   			       		                     	}
			                              		                   			       	};
			                              		                   		}
			                              		                   		throw new NotImplementedException();
			                              		                   	},
			                              		ResourceTypeName = "LanvoTo.Rule.OnCall.OnCallRuleConfiguration",
			                              		FieldGroupList = new List
			                              			<SimpleClientEditorFieldGroup>
			                              			{
			                              				// The editor has exactly one field group, shown
			                              				// expanded, holding five fields: dummyId, the two
			                              				// header paths and the two child lists.
			                              				new SimpleClientEditorFieldGroup
			                              					{
			                              						GroupName = "Intervall som styr beredskap",
			                              						GroupNameTextId = "Text_Editor_OnCallRuleConfiguration_GroupName",
			                              						Collapsed = false,
			                              						FieldList = new List<SimpleClientEditorFieldDescription>
			                              						            	{
			                              						            		new SimpleClientEditorFieldDescription
			                              						            			{
			                              						            				// ResourceTypeName and TSValueTypeName are plain
			                              						            				// strings, not typeof expressions. Renaming or
			                              						            				// moving OnCallRuleConfiguration or the TS value
			                              						            				// types will not update them, and the compiler will
			                              						            				// not report the mismatch. dummyId is hidden and
			                              						            				// marked IsIdentity; NewDefaultValues gives it 1 on
			                              						            				// a new rule.
			                              						            				ResourceTypeName =
			                              						            					"LanvoTo.Rule.OnCall.OnCallRuleConfiguration",
			                              						            				FieldName = "dummyId",
			                              						            				TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
			                              						            				ValueDescription =
			                              						            					new Int32ValueDescription
			                              						            						{Hidden = true, IsIdentity = true}
			                              						            			},
			                              						            		new SimpleClientEditorFieldDescription
			                              						            			{
			                              						            				ResourceTypeName =
			                              						            					"LanvoTo.Rule.OnCall.OnCallRuleConfiguration",
			                              						            				FieldName =
			                              						            					"Header.Description",
			                              						            				TSValueTypeName =
			                              						            					"PRITANEX.Shared.Items.TSString",
			                              						            				ValueDescription =
			                              						            					new
			                              						            						StringValueDescription
			                              						            						{
			                              						            							// FieldName "Header.Description" is a dotted path
			                              						            							// into the nested header, and NewDefaultValues
			                              						            							// always creates a Header, so the path has an object
			                              						            							// to reach on a new rule. The text is declared with
			                              						            							// length 0 to 1024 and Nullable true, so an empty or
			                              						            							// null description fits this declaration.
			                              						            							Label =
			                              						            								"Beskrivning",
			                              						            							MaxLen =
			                              						            								1024,
			                              						            							MinLen =
			                              						            								0,
			                              						            							Nullable =
			                              						            								true,
			                              						            							ToolTip
			                              						            								=
			                              						            								"Skriv en text som ger bra stöd för minnet!",
			                              						            							LabelTextId
			                              						            								=
			                              						            								"Text_Editor_OnCallRuleConfiguration_Header_Description",
			                              						            							ToolTipTextId
			                              						            								=
			                              						            								"Text_Editor_OnCallRuleConfiguration_Header_Description_ToolTip"
			                              						            						}
			                              						            			},
			                              						            		new SimpleClientEditorFieldDescription
			                              						            			{
			                              						            				ResourceTypeName =
			                              						            					"LanvoTo.Rule.OnCall.OnCallRuleConfiguration",
			                              						            				FieldName =
			                              						            					"Header.IntervalSubTypeIdPlannedAttendance",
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
			                              						            							// ReferenceMapCollection.ScheduleIntervalTypeMap.
			                              						            							// Its predicate is a single Relation from the header
			                              						            							// path to "Id", with One2Many set. A new rule starts
			                              						            							// with null here, so no interval type is
			                              						            							// preselected.
			                              						            							Label =
			                              						            								"Planerad närvaro",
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
			                              						            											"Header.IntervalSubTypeIdPlannedAttendance",
			                              						            											"Id")),
			                              						            							ToolTip
			                              						            								=
			                              						            								"Intervall",
			                              						            							Uri
			                              						            								=
			                              						            								"LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
			                              						            							LabelTextId
			                              						            								=
			                              						            								"Text_Editor_OnCallRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance",
			                              						            							ToolTipTextId
			                              						            								=
			                              						            								"Text_Editor_OnCallRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip"
			                              						            						}
			                              						            			},
			                              						            		new SimpleClientEditorFieldDescription
			                              						            			{
			                              						            				ResourceTypeName =
			                              						            					"LanvoTo.Rule.OnCall.OnCallRuleConfiguration",
			                              						            				FieldName =
			                              						            					"Intervals",
			                              						            				TSValueTypeName =
			                              						            					"PRITANEX.Shared.Items.TSItemList",
			                              						            				KeyValueList =
			                              						            					"Intervals",
			                              						            				GetChildValues = delegate(object r)
			                              						            				                 	{
			                              						            				                 		// Flattens the Intervals array into a List<object>
			                              						            				                 		// holding the same interval objects in array order,
			                              						            				                 		// and a null array yields an empty list rather than
			                              						            				                 		// null; for example, a rule with intervals A and B
			                              						            				                 		// returns [A, B]. r must be an
			                              						            				                 		// OnCallRuleConfiguration: any other type throws
			                              						            				                 		// InvalidCastException, and a null r throws
			                              						            				                 		// NullReferenceException when Intervals is read.
			                              						            				                 		var toReturn2 = new List<object>();
			                              						            				                 		if (((OnCallRuleConfiguration) r).Intervals != null)
			                              						            				                 		{
			                              						            				                 			foreach (OnCallRuleInterval d in ((OnCallRuleConfiguration) r).Intervals)
			                              						            				                 			{
			                              						            				                 				toReturn2.Add(d);
			                              						            				                 			}
			                              						            				                 		}
			                              						            				                 		return toReturn2;
			                              						            				                 	},
			                              						            				ChildEditor = intervalEditor,
			                              						            				ValueDescription =
			                              						            					new
			                              						            						ReferenceValueDescription
			                              						            						{
			                              						            							// Hidden as a plain field; its rows are reached
			                              						            							// through ChildEditor intervalEditor and
			                              						            							// KeyValueList "Intervals", the same key as the
			                              						            							// first DetailedChildEditors entry. The predicate is
			                              						            							// built from an empty Relation array. Unlike the
			                              						            							// DisqualifyingIntervals field, this one sets no
			                              						            							// SetChildValue delegate.
			                              						            							Hidden =
			                              						            								true,
			                              						            							Predicate
			                              						            								=
			                              						            								new
			                              						            									PredicateCollection
			                              						            									(
			                              						            										new
			                              						            											Relation
			                              						            											[0])
			                              						            						}
			                              						            			},
			                              						            		new SimpleClientEditorFieldDescription
			                              						            			{
			                              						            				ResourceTypeName =
			                              						            					"LanvoTo.Rule.OnCall.OnCallRuleConfiguration",
			                              						            				FieldName =
			                              						            					"DisqualifyingIntervals",
			                              						            				TSValueTypeName =
			                              						            					"PRITANEX.Shared.Items.TSItemList",
			                              						            				KeyValueList =
			                              						            					"DisqualifyingIntervals",
			                              						            				GetChildValues = delegate(object r)
			                              						            				                 	{
			                              						            				                 		// Same flattening as the Intervals field, applied to
			                              						            				                 		// DisqualifyingIntervals: a null array gives an
			                              						            				                 		// empty list, otherwise the same objects in array
			                              						            				                 		// order, with the same cast requirement on r.
			                              						            				                 		var toReturn22 = new List<object>();
			                              						            				                 		if (((OnCallRuleConfiguration) r).DisqualifyingIntervals != null)
			                              						            				                 		{
			                              						            				                 			foreach (DisqualifyingInterval d in ((OnCallRuleConfiguration) r).DisqualifyingIntervals)
			                              						            				                 			{
			                              						            				                 				toReturn22.Add(d);
			                              						            				                 			}
			                              						            				                 		}
			                              						            				                 		return toReturn22;
			                              						            				                 	},
			                              						            				SetChildValue = delegate(object r)
			                              						            				                	{
			                              						            				                		// Returns its argument unchanged, so a
			                              						            				                		// DisqualifyingInterval passed in comes back as that
			                              						            				                		// very object.
			                              						            				                		return r;
			                              						            				                	},
			                              						            				ChildEditor =
			                              						            					qualifyingIntervalEditor,
			                              						            				ValueDescription =
			                              						            					new
			                              						            						ReferenceValueDescription
			                              						            						{
			                              						            							// Hidden with an empty-Relation predicate like the
			                              						            							// Intervals field. Its ChildEditor is
			                              						            							// qualifyingIntervalEditor, and its KeyValueList
			                              						            							// "DisqualifyingIntervals" is the same key as the
			                              						            							// second DetailedChildEditors entry.
			                              						            							Hidden =
			                              						            								true,
			                              						            							Predicate
			                              						            								=
			                              						            								new
			                              						            									PredicateCollection
			                              						            									(
			                              						            										new
			                              						            											Relation
			                              						            											[0])
			                              						            						}
			                              						            			}
			                              						            	}
			                              					}
			                              			},
			                              		DetailedChildEditors = (intervalEditor != null && qualifyingIntervalEditor != null)
			                              		                       	?
			                              		                       		new List<ReferenceValueDescription>
			                              		                       			{
			                              		                       				new ReferenceValueDescription
			                              		                       					{
			                              		                       						// Both entries exist only when both child editors
			                              		                       						// are non-null; otherwise an empty list is used,
			                              		                       						// which also keeps these ComponentUri reads off a
			                              		                       						// null editor. Each entry links a child editor's
			                              		                       						// ComponentUri to a list key, is One2Many, and has
			                              		                       						// an empty PredicateCollection.
			                              		                       						Uri = intervalEditor.ComponentUri,
			                              		                       						KeyValueList = "Intervals",
			                              		                       						One2Many = true,
			                              		                       						Predicate = new PredicateCollection()
			                              		                       					},
			                              		                       				new ReferenceValueDescription
			                              		                       					{
			                              		                       						Uri =
			                              		                       							qualifyingIntervalEditor
			                              		                       							.ComponentUri,
			                              		                       						KeyValueList = "DisqualifyingIntervals",
			                              		                       						One2Many = true,
			                              		                       						Predicate = new PredicateCollection()
			                              		                       					}
			                              		                       			}
			                              		                       	: new List<ReferenceValueDescription>(),
			                              		ActionList = new List<ActionDescription>
			                              		             	{
			                              		             		new ActionDescription
			                              		             			{
			                              		             				// The rule editor has only this save action, in
			                              		             				// ActionGroup.Second with ActOnPreloaded set. The
			                              		             				// two child editors in this document add actions in
			                              		             				// groups First and Fifth as well.
			                              		             				Label = "Spara",
			                              		             				LabelTextId = "Text_Editor_OnCallRuleConfiguration_Save",
			                              		             				ActOnPreloaded = true,
			                              		             				Group = ActionDescription.ActionGroup.Second
			                              		             			}
			                              		             	}
			                              	};

			// Called once, after every field, delegate and child-editor link is set in the
			// initializer, so anything the editor needs must be in the template before this line.
			editor = toReturn.CreateItemDescription();

			#endregion

			return editor;

		}
	}
}
