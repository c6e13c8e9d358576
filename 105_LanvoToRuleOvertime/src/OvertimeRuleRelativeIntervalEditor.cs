/*
 * Builds the description of a client editor for relative overtime interval items. Create registers
 * four types, then fills one SimpleClientEditor with a single open field group and save, new and
 * delete actions, and returns what CreateItemDescription produces from it. Two static delegates
 * are shared by every call: dr gives each item its display name, and ds clears fields on a newly
 * created item.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;
using LanvoTo.Rule.Overtime.Base;
using PRITANEX.Collections;
using LanvoTo.Rule.Base;
using LanvoTo.Contracts;

namespace LanvoTo.Rule.Overtime
{
	public class OvertimeRuleRelativeIntervalEditor
	{
		/// <summary>
		/// The argument r is ignored, so every item shown by this editor gets the same fixed name
		/// whatever its content.
		/// </summary>
		static ToItemName dr = new ToItemName
			(r =>
			{
				return new TSString("Relativa övertidsintervall 17");
			}
			);

		/// <summary>
		/// Precondition: r must be an OvertimeRelativeRuleInterval; the as-cast yields null for any
		/// other object, and the first assignment would then throw a NullReferenceException.
		/// </summary>
		static NewDefaultValues ds =
			r =>
			{
				OvertimeRelativeRuleInterval tr = r as OvertimeRelativeRuleInterval;
				// The identity, the date condition and the interval type reference are all
				// cleared, so a new item starts with no id and no links; the range is not touched
				// here.
				tr.dummyId = null;
				tr.condition = null;
				tr.IntervalSubTypeIdOvertime =  null;
				// The same object that came in is returned, changed in place rather than copied.
				return tr;
			}
			;

		/// <summary>
		/// This methods returns an editor object to a specified editor
		/// </summary>
		/// <returns></returns>
		public SimpleClientEditor Create(String uriEditor)
		{
			// Each type is registered in its own single-element array, and the registration runs
			// again on every call to Create.
			RegistrateExtraTypes.Registrate(new Type[] { typeof(OvertimeRuleConfiguration) });
			RegistrateExtraTypes.Registrate(new Type[] { typeof(OvertimeRuleConfigurationHeader) });
			RegistrateExtraTypes.Registrate(new Type[] { typeof(OvertimeRelativeRuleInterval) });
			RegistrateExtraTypes.Registrate(new Type[] { typeof(RangeXmlCoded) });

			// The editor's ResourceTypeName is a literal string that has to name the same type as
			// the field descriptions and the type registered above.
			SimpleClientEditor ret = new SimpleClientEditor()
			{
				ComponentUri = uriEditor,
				Caption = "Relativa övertidsintervall",
				CaptionTextId = "Text_Editor_RelativeInterval_Caption",
				DescriptionName = new StringValueDescription(),
				ItemName = dr,
				NewDefaultValues = ds,
				ResourceTypeName = "LanvoTo.Rule.Overtime.Base.OvertimeRelativeRuleInterval",
				FieldGroupList = new List<SimpleClientEditorFieldGroup>() {
					{ //Condition relative overtimeinterval
						new SimpleClientEditorFieldGroup{
							GroupName = "Villkor för relativa övertidsintervall",
							GroupNameTextId = "Text_Editor_RelativeInterval_GroupName",
							Collapsed = false,

							FieldList = new List<SimpleClientEditorFieldDescription>(){
								new SimpleClientEditorFieldDescription{
									// The identity field is hidden. The two range fields use
									// dotted names to reach the d0 and d1 ends of the range
									// member, and each end is limited separately to between 0 and
									// 24 hours, so 17:30 is accepted for either end. The interval
									// field is a one-to-many reference, and its predicate relates
									// IntervalSubTypeIdOvertime to Id.
									ResourceTypeName = "LanvoTo.Rule.Overtime.Base.OvertimeRelativeRuleInterval",
									FieldName = "dummyId",
									TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
									ValueDescription = new Int32ValueDescription{
										Hidden = true,
										IsIdentity = true
									}
								},
								new SimpleClientEditorFieldDescription{
									ResourceTypeName = "LanvoTo.Rule.Overtime.Base.OvertimeRelativeRuleInterval",
									FieldName = "condition",
									FieldName_ReferenceMap = ReferenceMapCollection.NamedPeriodMap,
									TSValueTypeName = typeof(TSDateSet).FullName,
									ValueDescription = new DateSetValueDescription{
										NamedDateSetURI = "LanvoTo.zalnebex.se/RubberBand/NamedPeriod",
										Label = "Datumregel",
										LabelTextId = "Text_Editor_RelativeInterval_Condition",
										ToolTip = "Ange för vilka datum som intervalltypen gäller.",
										ToolTipTextId = "Text_Editor_RelativeInterval_ToolTipCondition"
									}
								},
								new SimpleClientEditorFieldDescription{
									ResourceTypeName = "LanvoTo.Rule.Overtime.Base.OvertimeRelativeRuleInterval",
									FieldName = "range.d0",
									TSValueTypeName = typeof(TSTimeSpan).FullName,
									ValueDescription = new TimeSpanValueDescription{
										Label = "Från och med timme",
										LabelTextId = "Text_Editor_RelativeInterval_RangeD0",
										ToolTip = "",
										ToolTipTextId = "Text_Editor_RelativeInterval_ToolTipRangeD0",
										Min = new TSTimeSpan( TimeSpan.FromHours(0) ),
										Max = new TSTimeSpan( TimeSpan.FromHours(24) )
									}
								},
								new SimpleClientEditorFieldDescription{
									ResourceTypeName = "LanvoTo.Rule.Overtime.Base.OvertimeRelativeRuleInterval",
									FieldName = "range.d1",
									TSValueTypeName = typeof(TSTimeSpan).FullName,
									ValueDescription = new TimeSpanValueDescription{
										Label = "Till timme",
										LabelTextId = "Text_Editor_RelativeInterval_RangeD1",
										ToolTip = "",
										ToolTipTextId = "Text_Editor_RelativeInterval_ToolTipRangeD1",
										Min = new TSTimeSpan( TimeSpan.FromHours(0) ),
										Max = new TSTimeSpan( TimeSpan.FromHours(24) )
									}
								},
								new SimpleClientEditorFieldDescription{
									ResourceTypeName = "LanvoTo.Rule.Overtime.Base.OvertimeRelativeRuleInterval",
									FieldName = "IntervalSubTypeIdOvertime",
									FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
									TSValueTypeName = typeof(TSRef).FullName,
									ValueDescription = new ReferenceValueDescription{
										Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
										Label = "Intervall",
										LabelTextId = "Text_Editor_RelativeInterval_IntervalSchedule",
										ToolTip = "Intervall",
										ToolTipTextId = "Text_Editor_RelativeInterval_ToolTipIntervalSchedule",
										One2Many = true,
										Predicate = new PRITANEX.Shared.Items.PredicateCollection( new PRITANEX.Shared.Items.Relation("IntervalSubTypeIdOvertime" , "Id") )
									}
								}
							}
						}
					}
				},
				ActionList = new List<ActionDescription>() { 
					new ActionDescription(){ Label = "Spara",
						LabelTextId = "Text_Editor_RelativeInterval_Save",
						ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Save},
						new ActionDescription(){ Label = "Nytt övertidsintervall",
						LabelTextId = "Text_Editor_RelativeInterval_New",
						ActOnPreloaded = true, Group = ActionDescription.ActionGroup.New},
						new ActionDescription(){ Label = "Ta bort",
						LabelTextId = "Text_Editor_RelativeInterval_Delete",
						ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Destroy}
					}
			};

			// The caller gets the item description built from the editor, not the
			// SimpleClientEditor object itself.
			return ret.CreateItemDescription();
		}
	}
}
