/*
 * Builds the client-side editor description for a sick-absence rule configuration. Create
 * assembles a SimpleClientEditor from one field group whose fields mostly bind to paths under the
 * configuration's Header, plus two hidden item-list fields. Those list fields get their contents
 * from the static GetChildValues delegates and are edited by the two child editors passed in. The
 * static delegates for the item name and default values are handed to the editor rather than
 * called here. Create registers the configuration and header types first, then returns the result
 * of CreateItemDescription on the assembled editor.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.Absence.Sick
{
	/// <summary>
	/// Holds no instance state, so one instance can call Create any number of times; only the
	/// static delegates are shared between calls.
	/// </summary>
	public class AbsenceSickRuleEditor
	{
		#region EXTRA / SPECIAL TYPES / DELEGATE IMPLEMENTATIONS

		/// <summary>
		/// The argument is ignored, so every configuration item gets the same fixed name, which is
		/// the same text as the editor Caption.
		/// </summary>
		static ToItemName toItemName = (r) => 
		{
			return new TSString("Sjukfrånvaroregel");
		};

		/// <summary>
		/// Supplies the starting value for a new item, but only when no existing value is passed
		/// in; a non-null argument yields null rather than a copy or a reset of that value.
		/// </summary>
		static NewDefaultValues newDefaultValues = (r) => 
            {
				if (r == null) 
				{ 
					// A fresh configuration is built on every call, so defaults are never shared
					// between new items.
					AbsenceSickRuleConfiguration sickRuleConfiguration = new AbsenceSickRuleConfiguration();
					// dummyId is the field marked Hidden and IsIdentity in the field list, so a
					// new item always starts with identity 1 rather than 0.
					sickRuleConfiguration.dummyId = 1;
					// The header must exist before its Description is set on the next line, or
					// that assignment throws NullReferenceException; all the Header.* field paths
					// in the editor also read from this object.
					sickRuleConfiguration.Header = new AbsenceSickRuleConfigurationHeader();
					// A placeholder text that the user is expected to replace; the Description
					// field allows up to 1024 characters and may be null.
					sickRuleConfiguration.Header.Description = "<Beskrivning>";
					return sickRuleConfiguration;
				}
				// Reached for any non-null input, including one that is not a configuration.
				return null;
            };	
            
		/// <summary>
		/// Feeds the hidden absenceSickIntervals field, whose ChildEditor is the sick-interval
		/// editor passed to Create.
		/// </summary>
		static GetChildValues GetChildValuesDelegate_absenceSickIntervals = (r) => 
			{
				// A new list is returned each time, so callers can change it without touching the
				// configuration's own collection.
				List<object> childValues = new List<object>();
				// The cast throws InvalidCastException for any other type, and a null argument
				// throws NullReferenceException when the field is read; a null collection is not
				// an error and yields an empty list.
				if (((AbsenceSickRuleConfiguration)r).absenceSickIntervals != null) 
				{
					// The typed foreach casts each element, so an element that is not an
					// AbsenceSickRuleInterval throws InvalidCastException partway through the
					// copy.
					foreach (AbsenceSickRuleInterval child in ((AbsenceSickRuleConfiguration)r).absenceSickIntervals) 
					{
						childValues.Add(child);
					}
				}
				// Order follows the enumeration order of the source collection, for example
				// intervals A, B, C come back as A, B, C.
				return childValues;
			};

		/// <summary>
		/// Same shape as the sick-interval delegate, but for the unsocialHoursIntervals field,
		/// whose ChildEditor is the unsocial-hours editor passed to Create.
		/// </summary>
		static GetChildValues GetChildValuesDelegate_unsocialHoursIntervals = (r) => 
			{
				// Fresh list per call, so the caller owns it.
				List<object> childValues = new List<object>();
				// A null collection gives an empty list; a null or wrongly typed argument throws
				// as in the sick-interval delegate.
				if (((AbsenceSickRuleConfiguration)r).unsocialHoursIntervals != null) 
				{
					// Each element is cast to AbsenceSickRuleUnsocialWorkingHoursInterval, so a
					// foreign element throws InvalidCastException.
					foreach (AbsenceSickRuleUnsocialWorkingHoursInterval child in ((AbsenceSickRuleConfiguration)r).unsocialHoursIntervals) 
					{
						childValues.Add(child);
					}
				}
				// An empty result covers both a missing collection and an empty one; the caller
				// cannot tell them apart.
				return childValues;
			};

		#endregion

		/// <summary>
		/// Both child editors must be non-null, since their ComponentUri is read while building
		/// DetailedChildEditors; a null one throws NullReferenceException. uriEditor is not checked
		/// and is copied into ComponentUri as given.
		/// </summary>
		public SimpleClientEditor Create(string uriEditor, SimpleClientEditor sickIntervalEditor, SimpleClientEditor unsocialHoursIntervalEditor)
		{
			// Registration runs before the description is built and on every call to Create, so
			// the configuration and header types are known however many editors are created.
			RegistrateExtraTypes.Registrate(new Type[] { typeof(AbsenceSickRuleConfiguration), typeof(AbsenceSickRuleConfigurationHeader) });
			// Every field description repeats the same ResourceTypeName as the editor, and each
			// FieldName is either a member of the configuration or a dotted path into its Header.
			SimpleClientEditor result = new SimpleClientEditor
			{
                ComponentUri = uriEditor,
				Caption = "Sjukfrånvaroregel",
				CaptionTextId = "Text_Editor_AbsenceSickRuleConfiguration_Caption",
				DescriptionName = new StringValueDescription(),
				ItemName = toItemName,
				NewDefaultValues = newDefaultValues,
				ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration",
				FieldGroupList = new List<SimpleClientEditorFieldGroup>
				{
					new SimpleClientEditorFieldGroup
					{
						// The group starts expanded. The four reference fields each relate their
						// Header path to the Id of the referenced schedule interval type through a
						// one-element Predicate. Of these, the whole-day and improper-absence
						// fields allow null, while the planned-attendance and sick-absence fields
						// do not set Nullable. All integer fields accept 0 through 100 inclusive,
						// and the boolean fields default to false. The two list fields are hidden
						// and use KeyValueList names equal to their FieldName; the same names are
						// reused in DetailedChildEditors below, which ties each list to its child
						// editor's ComponentUri. The single action is the save action, with
						// ActOnPreloaded set.
						GroupName = "Sjukfrånvaroinställningar",
						GroupNameTextId = "Text_Editor_AbsenceSickRuleConfiguration_GroupName",
						ToolTip = "",
						Collapsed = false,
						FieldList = new List<SimpleClientEditorFieldDescription>
						{
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "dummyId",  TSValueTypeName = "PRITANEX.Shared.Items.TSInt32", ValueDescription = new Int32ValueDescription  { Hidden = true, IsIdentity = true } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "Header.Description",  TSValueTypeName = "PRITANEX.Shared.Items.TSString", ValueDescription = new StringValueDescription  { Label = "Beskrivning", MaxLen = 1024, MinLen = 0, Nullable = true, ToolTip = "Skriv en text som ger bra stöd för minnet!", LabelTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_Description", ToolTipTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_Description_ToolTip" } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "Header.IntervalSubTypeIdPlannedAttendance",  FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap, TSValueTypeName = "PRITANEX.Shared.Items.TSRef", ValueDescription = new ReferenceValueDescription  { Label = "Intervall för planerad närvaro", One2Many = true, Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id") }), ToolTip = "Intervalltyp som används för planerad närvaro.", Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType", LabelTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance", ToolTipTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip" } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "Header.IntervalSubTypeIdAbsenceSick",  FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap, TSValueTypeName = "PRITANEX.Shared.Items.TSRef", ValueDescription = new ReferenceValueDescription  { Label = "Intervall för sjukfrånvaro", One2Many = true, Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdAbsenceSick", "Id") }), ToolTip = "Intervalltyp som används vid sjukfrånvaro.", Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType", LabelTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_IntervalSubTypeIdAbsenceSick", ToolTipTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_IntervalSubTypeIdAbsenceSick_ToolTip" } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "Header.IntervalSubTypeIdAbsenceSickWholeDay",  FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap, TSValueTypeName = "PRITANEX.Shared.Items.TSRef", ValueDescription = new ReferenceValueDescription  { Label = "Intervall för sjukfrånvaro (hel dag)", Nullable = true, One2Many = true, Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdAbsenceSickWholeDay", "Id") }), ToolTip = "Intervalltyp som används vid sjukfrånvaro, i de fall då man sklijer på sjukdom del av dag och hel dag.", Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType", LabelTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_IntervalSubTypeIdAbsenceSickWholeDay", ToolTipTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_IntervalSubTypeIdAbsenceSickWholeDay_ToolTip" } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "Header.IntervalSubTypeIdImproperAbsence",  FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap, TSValueTypeName = "PRITANEX.Shared.Items.TSRef", ValueDescription = new ReferenceValueDescription  { Label = "Intervall för otillåten frånvaro", One2Many = true, Nullable=true, Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdImproperAbsence", "Id") }), ToolTip = "Intervalltyp som används vid otillåten frånvaro. Om inte sjukfrånvaron har planerats blir det otillåten frånvaro som automatiskt kan översättas till sjukfrånvaro.", Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType", LabelTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_IntervalSubTypeIdImproperAbsence", ToolTipTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_IntervalSubTypeIdImproperAbsence_ToolTip" } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "Header.NewSicknessAfter",  TSValueTypeName = "PRITANEX.Shared.Items.TSInt32", ValueDescription = new Int32ValueDescription { Label = "Antal dagar utan karens", ToolTip = "Om en person återinsjuknar inom 'Antal dagar' från föregående sjukperiod, så skall det inte bli någon ny karensdag.", Max = new TSInt32(100), Min = new TSInt32(0), LabelTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_NewSicknessAfter", ToolTipTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_NewSicknessAfter_ToolTip" } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "Header.NumberOfRollingMonths",  TSValueTypeName = "PRITANEX.Shared.Items.TSInt32", ValueDescription = new Int32ValueDescription { Label = "Längd begränsningsperiod i månader", ToolTip = "", Max = new TSInt32(100), Min = new TSInt32(0), LabelTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_NumberOfRollingMonths", ToolTipTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_NumberOfRollingMonths_ToolTip" } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "Header.MaxNumberOfDayOfQualifyingPeriod",  TSValueTypeName = "PRITANEX.Shared.Items.TSInt32", ValueDescription = new Int32ValueDescription { Label = "Max antal karensdagar under begränsningsperiod", ToolTip = "Max antal karensdagar under det antal månader som anges under Antal månader.", Max = new TSInt32(100), Min = new TSInt32(0), LabelTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_MaxNumberOfDayOfQualifyingPeriod", ToolTipTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_MaxNumberOfDayOfQualifyingPeriod_ToolTip" } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "Header.ApproveMedicalCertificate",  TSValueTypeName = "PRITANEX.Shared.Items.TSBool", ValueDescription = new BoolValueDescription { Label = "Bekräfta läkarintyg", ToolTip = "Om Bekräfta läkarintyg är markerade kommer det krävas att sjukfrånvaron godkänns efter det värde som har angetts vid 'Antal dagar utan läkarintyg' nedan.", Default = new TSBool(false), LabelTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_ApproveMedicalCertificate", ToolTipTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_ApproveMedicalCertificate_ToolTip" } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "Header.DaysWithoutMedicalCertificate",  TSValueTypeName = "PRITANEX.Shared.Items.TSInt32", ValueDescription = new Int32ValueDescription { Label = "Antal dagar utan läkarintyg", ToolTip = "Antal dagar utan läkarintyg.", Max = new TSInt32(100), Min = new TSInt32(0), LabelTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_DaysWithoutMedicalCertificate", ToolTipTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_DaysWithoutMedicalCertificate_ToolTip" } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "Header.WarnAfterXDays",  TSValueTypeName = "PRITANEX.Shared.Items.TSBool", ValueDescription = new BoolValueDescription { Label = "Bekräfta att sjukfrånvaro varat visst antal dagar", ToolTip = "Anger att en varning skall ges efter antalet dagar som anges \r\nav parametern 'Antal dagar innan varning'.\r\n\r\nAnvänds för att typiskt för att tala om att ärendet skall \r\nlämnas över till försäkringskassan.", Default = new TSBool(false), LabelTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_WarnAfterXDays", ToolTipTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_WarnAfterXDays_ToolTip" } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "Header.DaysBeforeWarning",  TSValueTypeName = "PRITANEX.Shared.Items.TSInt32", ValueDescription = new Int32ValueDescription { Label = "Antal dagar innan varning", ToolTip = "", Max = new TSInt32(100), Min = new TSInt32(0), LabelTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_DaysBeforeWarning", ToolTipTextId = "Text_Editor_AbsenceSickRuleConfiguration_Header_DaysBeforeWarning_ToolTip" } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "Header.SickPeriodEndsAtLastSickDay",  TSValueTypeName = "PRITANEX.Shared.Items.TSBool", ValueDescription = new BoolValueDescription { Label = "Sjukperioden slutar vid sista sjukdagen", ToolTip = "Parametern 'Sjukperioden slutar vid sista sjukdagen' anger om den är vald\r\natt sjukperioden slutar vid sista sjukdagen i sjukperioden.\r\nAnars slutar sjukperioden den dag när första närvaron infräffar.", Default = new TSBool(false) } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "absenceSickIntervals",  TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",KeyValueList="absenceSickIntervals", GetChildValues = GetChildValuesDelegate_absenceSickIntervals, ChildEditor = sickIntervalEditor, ValueDescription = new ReferenceValueDescription { Hidden = true, Predicate = new PredicateCollection() } },
							new SimpleClientEditorFieldDescription{ ResourceTypeName = "LanvoTo.Rule.Absence.Sick.AbsenceSickRuleConfiguration", FieldName = "unsocialHoursIntervals",  TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",KeyValueList="unsocialHoursIntervals", GetChildValues = GetChildValuesDelegate_unsocialHoursIntervals, ChildEditor = unsocialHoursIntervalEditor, ValueDescription = new ReferenceValueDescription { Hidden = true, Predicate = new PredicateCollection() } }

						}
					}
				},
				DetailedChildEditors = new List<ReferenceValueDescription>
				{ 
					new ReferenceValueDescription{Uri = sickIntervalEditor.ComponentUri, KeyValueList = "absenceSickIntervals", One2Many=true, Predicate = new PredicateCollection() },
					new ReferenceValueDescription{Uri = unsocialHoursIntervalEditor.ComponentUri, KeyValueList = "unsocialHoursIntervals", One2Many=true, Predicate = new PredicateCollection() }

				},
				ActionList = new List<ActionDescription>()
				{
					new ActionDescription{Label = "Spara", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Default, LabelTextId="Text_Editor_AbsenceSickRuleConfiguration_Save"}
				}
			};

			// The method returns what CreateItemDescription produces from the assembled editor,
			// not the assembled object itself.
			return result.CreateItemDescription();
		}
    }
}
