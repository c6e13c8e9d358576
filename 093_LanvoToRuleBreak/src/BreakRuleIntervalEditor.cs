/*
 * Builds the client editor description for break-rule intervals. It registers three rule types,
 * then fills a SimpleClientEditor with a caption, a default-value hook, one field group of three
 * fields and save, new and delete actions. It returns the description that CreateItemDescription
 * derives from it. Each label, caption and tooltip comes with a text id next to its literal text.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Break
{
	public class BreakRuleIntervalEditor
	{
		/// <summary>
		/// Every call registers the types again and builds a fresh editor, so each caller gets its
		/// own description for the given component URI.
		/// </summary>
		public SimpleClientEditor Create(string uriEditor)
		{

#pragma warning disable 0612

			// The three types are registered before the editor is built; each call passes a
			// one-element array.
			RegistrateExtraTypes.Registrate(new[] { typeof(BreakRuleConfiguration) });
			RegistrateExtraTypes.Registrate(new[] { typeof(BreakRuleConfigurationHeader) });
			RegistrateExtraTypes.Registrate(new[] { typeof(BreakRuleInterval) });

			SimpleClientEditor editor = new SimpleClientEditor
			{
				ComponentUri = uriEditor,
				Caption = "Rastintervall",
				CaptionTextId = "Text_Editor_BreakRuleInterval_Caption",
				DescriptionName = new StringValueDescription(),
				ItemName = (o) => { return new TSString("rastintervall"); },

				NewDefaultValues =
					(o) =>
					{
						// The hook expects o to be a BreakRuleInterval; any other type makes r
						// null and the next assignment throws a NullReferenceException.
						var r = o as BreakRuleInterval;

						// A new interval starts with no date rule and no referenced interval type,
						// so the user must pick both.
						r.condition = null;
						r.IntervalSubTypeIdPlannedAttendance = null;

						return r;
					},

				ResourceTypeName = "LanvoTo.Rule.Break.BreakRuleInterval",

				FieldGroupList = new List<SimpleClientEditorFieldGroup>
				{
					new SimpleClientEditorFieldGroup
					{
						GroupName = "Villkor för rastintervall",
						GroupNameTextId = "Text_Editor_BreakRuleInterval_GroupName",

						Collapsed = false,

						FieldList = new List<SimpleClientEditorFieldDescription>
						{
							new SimpleClientEditorFieldDescription
							{
								// The dummyId field is hidden and marked as identity, so it can
								// key the record without being shown.
								ResourceTypeName = "LanvoTo.Rule.Break.BreakRuleInterval",
								FieldName = "dummyId",
								TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
								ValueDescription = new Int32ValueDescription { Hidden = true, IsIdentity = true }
							},

							new SimpleClientEditorFieldDescription
							{
								ResourceTypeName = "LanvoTo.Rule.Break.BreakRuleInterval",
								FieldName = "condition",
								FieldName_ReferenceMap = ReferenceMapCollection.NamedPeriodMap,
								TSValueTypeName = "PRITANEX.Shared.Items.TSDateSet",
								ValueDescription =
									new DateSetValueDescription
									{
										Label = "Datumregel",
										ToolTip = "Ange för vilka datum som intervalltypen gäller.",
										NamedDateSetURI = "LanvoTo.zalnebex.se/RubberBand/NamedPeriod",
										LabelTextId = "Text_Editor_BreakRuleInterval_Condition",
										ToolTipTextId = "Text_Editor_BreakRuleInterval_Condition_ToolTip"
									}
							},

							new SimpleClientEditorFieldDescription
							{
								ResourceTypeName = "LanvoTo.Rule.Break.BreakRuleInterval",
								FieldName = "IntervalSubTypeIdPlannedAttendance",
								FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
								TSValueTypeName = "PRITANEX.Shared.Items.TSRef",

								ValueDescription = new ReferenceValueDescription
								{
									Label = "Intervall",
									One2Many = true,
									Predicate = new PredicateCollection(new[]
									{
										new Relation("IntervalSubTypeIdPlannedAttendance", "Id")
									}),
									ToolTip = "Intervall",
									Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
									LabelTextId = "Text_Editor_BreakRuleInterval_IntervalSubTypeIdPlannedAttendance",
									ToolTipTextId = "Text_Editor_BreakRuleInterval_IntervalSubTypeIdPlannedAttendance_ToolTip"
								}
							}
						}
					}
				},

				ActionList = new List<ActionDescription>
				{
						new ActionDescription
						{
							// All three actions set ActOnPreloaded to true; their Group value maps
							// each one to save, new or delete.
							Label = "Spara",
							LabelTextId = "Text_Editor_BreakRuleInterval_Save",
							ActOnPreloaded = true,
							Group = ActionDescription.ActionGroup.Save
						},

						new ActionDescription
						{
							Label = "Nytt villkor",
							LabelTextId = "Text_Editor_BreakRuleInterval_New",
							ActOnPreloaded = true,
							Group = ActionDescription.ActionGroup.New
						},

						new ActionDescription
						{
							Label = "Ta bort",
							LabelTextId = "Text_Editor_BreakRuleInterval_Delete",
							ActOnPreloaded = true,
							Group = ActionDescription.ActionGroup.Delete
						},
				}
			};

#pragma warning restore 0612 // re-enable deprecation warnings

			// The caller gets the result of CreateItemDescription, not the editor object built
			// above.
			SimpleClientEditor item = editor.CreateItemDescription();

			return item;
		}
	}
}
