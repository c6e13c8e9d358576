/*
 * Builds the editor description for a break-rule configuration, an object holding a header of
 * break and pause settings plus a list of interval children. Create first registers the three
 * configuration types. It then fills one SimpleClientEditor with a factory for new configurations,
 * four field groups whose field names are paths into the configuration, a hidden child list wired
 * to the caller's interval editor, and a single save action. What it returns is the result of
 * CreateItemDescription on that editor. Passing a null interval editor leaves the detailed child
 * editor list empty, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using System.Xml;

namespace LanvoTo.Rule.Break
{
	/// <summary>
	/// Holds no fields, so every call to Create builds a fresh description from scratch and calls
	/// do not affect one another.
	/// </summary>
	public class BreakRuleEditor
	{
		/// <summary>
		/// uriEditor becomes the ComponentUri of the returned editor. intervalEditor is used twice:
		/// as the ChildEditor of the Intervals field and, when not null, as the source of the URI
		/// for the detailed child editor. Its ComponentUri should therefore be set before this
		/// call.
		/// </summary>
		public SimpleClientEditor Create(string uriEditor, SimpleClientEditor intervalEditor)
		{
			// These registrations run on every call to Create, before the description is built.
			// What RegistrateExtraTypes does with the types, including repeated registration, is
			// decided there. The three types are the configuration, its header and the interval
			// item type used for the Intervals array.
			RegistrateExtraTypes.Registrate(typeof(BreakRuleConfiguration));
			RegistrateExtraTypes.Registrate(typeof(BreakRuleConfigurationHeader));
			RegistrateExtraTypes.Registrate(typeof(BreakRuleInterval));

			// The delegates assigned in this initializer read only the object passed to them and
			// no local state of Create. They can therefore run long after Create has returned.
			SimpleClientEditor e = new SimpleClientEditor()
			{
				ComponentUri = uriEditor,
				Caption = "Rastsregel",
				CaptionTextId = "Text_Editor_BreakRuleConfiguration_Caption",

				DescriptionName = new StringValueDescription(),
				ItemName = delegate(object r) { return new TSString("Regelinställning"); },
				NewDefaultValues = delegate(object r)
				{
					// Only creation from nothing is supported: a null argument yields a new
					// configuration and anything else throws. The time fields are stored as
					// strings from XmlConvert.ToString, which writes ISO 8601 durations. For
					// example, new TimeSpan(4, 0, 0) becomes "PT4H" and new TimeSpan(0, 30, 0)
					// becomes "PT30M".
					if (r == null)
					{
						// A new configuration starts with dummyId 1 and an empty Intervals array
						// rather than null. All interval-type references are null, both
						// registration flags are off and all three automatic-planning flags are
						// on. The break is placed 4 h in and lasts 1 h with a 30 min minimum; the
						// two pauses are placed 2 h and 6 h in and last 15 min each. These
						// literals are written here independently of the Default values in the
						// field descriptions below.
						return new BreakRuleConfiguration()
						{
							dummyId = 1,
							Header = new BreakRuleConfigurationHeader()
							{
								Description = "<Beskrivning>",

								hasToRegisterBreak = false,
								hasToRegisterPause = false,

								IntervalSubTypeIdPlannedAttendance = null,
								IntervalSubTypeIdPlannedFlex = null,
								IntervalSubTypeIdBreakFiller = null,

								// Rast
								planBreakIfNotPlanned = true,
								breakAfter = XmlConvert.ToString(new TimeSpan(4, 0, 0)),
								breakLength = XmlConvert.ToString(new TimeSpan(1, 0, 0)),
								minimumBreakLength = XmlConvert.ToString(new TimeSpan(0, 30, 0)),
								IntervalSubTypeIdBreak = null,

								// Förmiddagspaus
								planFirstPauseIfNotPlanned = true,
								firstPauseAfter = XmlConvert.ToString(new TimeSpan(2, 0, 0)),
								firstPauseLength = XmlConvert.ToString(new TimeSpan(0, 15, 0)),
								IntervalSubTypeIdFirstPause = null,

								// Eftermiddagspaus
								planSecondPauseIfNotPlanned = true,
								secondPauseAfter = XmlConvert.ToString(new TimeSpan(6, 0, 0)),
								secondPauseLength = XmlConvert.ToString(new TimeSpan(0, 15, 0)),
								IntervalSubTypeIdSecondPause = null
							},

							Intervals = new BreakRuleInterval[] { }
						};
					}
					else
					{
						// Any non-null argument ends here with NotSupportedException. Callers must
						// not ask for defaults derived from an existing item.
						throw new NotSupportedException();
					}
				},

				ResourceTypeName = typeof(BreakRuleConfiguration).FullName,

				FieldGroupList = new List<SimpleClientEditorFieldGroup>()
				{
					new SimpleClientEditorFieldGroup()
					{
						// The first of four groups, listed in this order: general settings, the
						// first-pause members, the break members, then the second-pause members.
						// Every caption, label and tooltip is paired with a TextId key. Each
						// reference field in these groups uses ScheduleIntervalTypeMap and
						// One2Many, with a single-relation predicate that matches its header
						// member against the Id of a schedule interval type. Of the six reference
						// fields, only IntervalSubTypeIdPlannedFlex is marked Nullable.
						GroupName = "Inställningar",
						GroupNameTextId = "Text_Editor_BreakRuleConfiguration_GroupName",
						ToolTip = "",
						Collapsed = false,

						FieldList = new List<SimpleClientEditorFieldDescription>()
						{
							new SimpleClientEditorFieldDescription()
							{
								// Every field in every group names BreakRuleConfiguration as its
								// resource type. FieldName is a member path, so "Header.X"
								// addresses member X of the nested header object. dummyId is
								// hidden and marked as the identity, and new configurations give
								// it the value 1. The general group also sets the minimum break
								// length to 0–2 h with a field Default of 30 min, and both
								// registration flags to a field Default of false.
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "dummyId",
								TSValueTypeName = typeof(TSInt32).FullName,
								ValueDescription = new Int32ValueDescription()
								{
									Hidden = true,
									IsIdentity = true
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.Description",
								TSValueTypeName = typeof(TSString).FullName,
								ValueDescription = new StringValueDescription()
								{
									Label = "Beskrivning",

									MaxLen = 1024,

									MinLen = 0,
									Nullable = true,
									ToolTip = "Skriv en text som ger bra stöd för minnet!",

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_Description",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_Description_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.IntervalSubTypeIdPlannedAttendance",
								FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
								TSValueTypeName = typeof(TSRef).FullName,
								ValueDescription = new ReferenceValueDescription()
								{
									Label = "Intervall planerad närvaro",
									Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdPlannedAttendance", "Id") }),
									One2Many = true,
									ToolTip = "Anger vilket intervall som används för planerad närvaro",
									Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_IntervalSubTypeIdPlannedAttendance_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.IntervalSubTypeIdPlannedFlex",
								FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
								TSValueTypeName = typeof(TSRef).FullName,
								ValueDescription = new ReferenceValueDescription()
								{
									Label = "Intervall planerad flex",
									Nullable = true,
									Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdPlannedFlex", "Id") }),
									One2Many = true,
									ToolTip = "Anger vilket intervall som används för planerad flex",
									Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_IntervalSubTypeIdPlannedFlex",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_IntervalSubTypeIdPlannedFlex_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.hasToRegisterBreak",
								TSValueTypeName = typeof(TSBool).FullName,
								ValueDescription = new BoolValueDescription()
								{
									Label = "Rast måste registreras",
									ToolTip = "Anger att ut- och inregistrering måste ske i anslutning till rast.",
									Default = new TSBool(false),

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_HasToRegisterBreak",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_HasToRegisterBreak_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.minimumBreakLength",
								TSValueTypeName = typeof(TSTimeSpan).FullName,
								ValueDescription = new TimeSpanValueDescription()
								{
									Label = "Min rast",
									ToolTip = "Anger den kortaste tillåtna rast, om man stämplar.",
									Nullable = false,
									Default = new TSTimeSpan(TimeSpan.FromMinutes(30)),
									Min = new TSTimeSpan(TimeSpan.FromHours(0)), // 0 h
									Max = new TSTimeSpan(TimeSpan.FromHours(2)), // 2 h

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_MinimumBreakLength",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_MinimumBreakLength_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.IntervalSubTypeIdBreakFiller",
								FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
								TSValueTypeName = typeof(TSRef).FullName,
								ValueDescription = new ReferenceValueDescription()
								{
									Label = "Intervall för utfyllnad vid för kort registrerad rast",
									Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdBreakFiller", "Id") }),
									One2Many = true,
									ToolTip = "Anger vilket intervall som används för att fylla ut rast till min längd.",
									Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",


									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_IntervalSubTypeIdBreakFiller",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_IntervalSubTypeIdBreakFiller_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.hasToRegisterPause",
								TSValueTypeName = typeof(TSBool).FullName,
								ValueDescription = new BoolValueDescription()
								{
									Label = "Paus måste registreras",
									ToolTip = "Anger att ut- och inregistrering måste ske i anslutning till paus.",
									Default = new TSBool(false),

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_HasToRegisterPause",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_HasToRegisterPause_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Intervals",
								TSValueTypeName = typeof(TSItemList).FullName,
								KeyValueList = "Intervals",
								GetChildValues = delegate(object r)
								{
									// Supplies the child items shown for the Intervals field. r
									// must be a non-null BreakRuleConfiguration: the cast throws
									// for any other type, and reading Intervals fails on null.
									List<object> l = new List<object>();

									// A null Intervals array yields an empty list instead of an
									// exception. Configurations made by NewDefaultValues already
									// hold an empty array, so this branch matters for items built
									// elsewhere.
									if (((BreakRuleConfiguration)r).Intervals != null)
									{
										// Items are copied one at a time, in array order, into a
										// new List<object>. Adding to or removing from the
										// returned list therefore leaves the configuration's array
										// unchanged, while the items themselves are the same
										// objects.
										foreach (var item in ((BreakRuleConfiguration)r).Intervals)
										{
											// Each element is added as object. Its type is not
											// checked here, so whatever the array holds is passed
											// through to the child editor.
											l.Add(item);
										}
									}

									// Three intervals give a list of those three in the same
									// order. An empty or null array gives a list with count 0,
									// never null.
									return l;
								},
								ChildEditor = intervalEditor,
								ValueDescription = new ReferenceValueDescription()
								{
									Hidden = true,
									Predicate = new PredicateCollection()
								}
							}
						}
					},
					new SimpleClientEditorFieldGroup()
					{
						GroupName = "Automatisk pausplanering (förmiddag)",
						GroupNameTextId = "Text_Editor_BreakRuleConfiguration_GroupName_Auto_Pre",
						ToolTip = "",
						Collapsed = false,

						FieldList = new List<SimpleClientEditorFieldDescription>()
						{
							new SimpleClientEditorFieldDescription()
							{
								// The first-pause group bounds placement from 0 to 8 * 60 = 480
								// minutes, i.e. 8 h, with no field Default. Its length runs from 0
								// to 2 h with a field Default of 15 min. The flag's field Default
								// is false, while new configurations set it to true.
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.planFirstPauseIfNotPlanned",
								TSValueTypeName = typeof(TSBool).FullName,
								ValueDescription = new BoolValueDescription()
								{
									Label = "Lägg in paus om ej planerad",
									ToolTip = "Anger att en paus skall läggas in automatiskt om ingen paus är planerad.",
									Default = new TSBool(false),

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_PlanFirstPauseIfNotPlanned",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_PlanFirstPauseIfNotPlanned_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.firstPauseAfter",
								TSValueTypeName = typeof(TSTimeSpan).FullName,
								ValueDescription = new TimeSpanValueDescription()
								{
									Label = "Pausens placering i närvarointervallet",
									ToolTip = "Anger hur långt in närvarointervallet som pausen placeras.",
									Nullable = false,
									Min = new TSTimeSpan(TimeSpan.FromMinutes(0)), // 0 h
									Max = new TSTimeSpan(TimeSpan.FromMinutes(8 * 60)), // 8 h

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_FirstPauseAfter",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_FirstPauseAfter_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.firstPauseLength",
								TSValueTypeName = typeof(TSTimeSpan).FullName,
								ValueDescription = new TimeSpanValueDescription()
								{
									Label = "Pausens längd",
									ToolTip = "Anger pausens längd.",
									Nullable = false,
									Default = new TSTimeSpan(TimeSpan.FromMinutes(15)),
									Min = new TSTimeSpan(TimeSpan.FromHours(0)), // 0 h
									Max = new TSTimeSpan(TimeSpan.FromHours(2)), // 2 h

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_FirstPauseLength",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_FirstPauseLength_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.IntervalSubTypeIdFirstPause",
								FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
								TSValueTypeName = typeof(TSRef).FullName,
								ValueDescription = new ReferenceValueDescription()
								{
									Label = "Intervall paus",
									Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdFirstPause", "Id") }),
									One2Many = true,
									ToolTip = "Anger vilket intervall som används för paus",
									Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_IntervalSubTypeIdFirstPause",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_IntervalSubTypeIdFirstPause_ToolTip"
								}
							},
						}
					},

					new SimpleClientEditorFieldGroup()
					{
						GroupName = "Automatisk rastplanering",
						GroupNameTextId = "Text_Editor_BreakRuleConfiguration_GroupName_Auto",
						ToolTip = "",
						Collapsed = false,

						FieldList = new List<SimpleClientEditorFieldDescription>()
						{
							new SimpleClientEditorFieldDescription()
							{
								// The break group allows placement from 0 up to 100 h, much wider
								// than the 8 h limit on pause placement. Break length runs from 0
								// to 2 h, and its field Default of 2 h sits at that upper bound.
								// The flag's field Default is false, while new configurations set
								// it to true.
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.planBreakIfNotPlanned",
								TSValueTypeName = typeof(TSBool).FullName,
								ValueDescription = new BoolValueDescription()
								{
									Label = "Lägg in rast",
									ToolTip = "Anger att en rast skall läggas in automatiskt om ingen rast är planerad.",
									Default = new TSBool(false),

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_PlanBreakIfNotPlanned",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_PlanBreakIfNotPlanned_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.breakAfter",
								TSValueTypeName = typeof(TSTimeSpan).FullName,
								ValueDescription = new TimeSpanValueDescription()
								{
									Label = "Rastens placering i närvarointervallet",
									ToolTip = "Anger hur långt in närvarointervallet som rasten placeras.",
									Nullable = false,
									Min = new TSTimeSpan(TimeSpan.FromHours(0)), // 0 h
									Max = new TSTimeSpan(TimeSpan.FromHours(100)), // 100 h

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_BreakAfter",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_BreakAfter_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.breakLength",
								TSValueTypeName = typeof(TSTimeSpan).FullName,
								ValueDescription = new TimeSpanValueDescription()
								{
									Label = "Rastens längd",
									ToolTip = "Anger rastens längd då den planeras automatiskt.",
									Nullable = false,
									Default = new TSTimeSpan(TimeSpan.FromHours(2)), // 2 h
									Min = new TSTimeSpan(TimeSpan.FromHours(0)), // 0 h
									Max = new TSTimeSpan(TimeSpan.FromHours(2)), // 2 h

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_BreakLength",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_BreakLength_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.IntervalSubTypeIdBreak",
								FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
								TSValueTypeName = typeof(TSRef).FullName,
								ValueDescription = new ReferenceValueDescription()
								{
									Label = "Intervall rast",
									Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdBreak", "Id") }),
									One2Many = true,
									ToolTip = "Anger vilket intervall som används för rast",
									Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_IntervalSubTypeIdBreak",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_IntervalSubTypeIdBreak_ToolTip"
								}
							}
						}
					},

					new SimpleClientEditorFieldGroup()
					{
						GroupName = "Automatisk pausplanering (eftermiddag)",
						GroupNameTextId = "Text_Editor_BreakRuleConfiguration_GroupName_AutoAfter",
						ToolTip = "",
						Collapsed = false,

						FieldList = new List<SimpleClientEditorFieldDescription>()
						{
							new SimpleClientEditorFieldDescription()
							{
								// Mirrors the first-pause group field for field, using the
								// second-pause header members. It has the same 0 to 480 minute
								// placement range, the same 0 to 2 h length range and the same 15
								// min length Default. A change to one pause group's limits is not
								// picked up by the other.
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.planSecondPauseIfNotPlanned",
								TSValueTypeName = typeof(TSBool).FullName,
								ValueDescription = new BoolValueDescription()
								{
									Label = "Lägg in paus om ej planerad",
									ToolTip = "Anger att en pause skall läggas in automatiskt om ingen paus är planerad.",
									Default = new TSBool(false),

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_PlanSecondPauseIfNotPlanned",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_PlanSecondPauseIfNotPlanned_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.secondPauseAfter",
								TSValueTypeName = typeof(TSTimeSpan).FullName,
								ValueDescription = new TimeSpanValueDescription()
								{
									Label = "Pausens placering i närvarointervallet",
									ToolTip = "Anger hur långt in närvarointervallet som pausen placeras.",
									Nullable = false,
									Min = new TSTimeSpan(TimeSpan.FromMinutes(0)), // 0 h
									Max = new TSTimeSpan(TimeSpan.FromMinutes(8 * 60)), // 8 h

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_SecondPauseAfter",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_SecondPauseAfter_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.secondPauseLength",
								TSValueTypeName = typeof(TSTimeSpan).FullName,
								ValueDescription = new TimeSpanValueDescription()
								{
									Label = "Pausens längd",
									ToolTip = "Anger pausens längd.",
									Nullable = false,
									Default = new TSTimeSpan(TimeSpan.FromMinutes(15)),
									Min = new TSTimeSpan(TimeSpan.FromHours(0)), // 0 h
									Max = new TSTimeSpan(TimeSpan.FromHours(2)), // 2 h

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_SecondPauseLength",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_SecondPauseLength_ToolTip"
								}
							},
							new SimpleClientEditorFieldDescription()
							{
								ResourceTypeName = typeof(BreakRuleConfiguration).FullName,
								FieldName = "Header.IntervalSubTypeIdSecondPause",
								FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
								TSValueTypeName = typeof(TSRef).FullName,
								ValueDescription = new ReferenceValueDescription()
								{
									Label = "Intervall paus",
									Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdSecondPause", "Id") }),
									One2Many = true,
									ToolTip = "Anger vilket intervall som används för paus",
									Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",

									LabelTextId = "Text_Editor_BreakRuleConfiguration_Header_IntervalSubTypeIdSecondPause",
									ToolTipTextId = "Text_Editor_BreakRuleConfiguration_Header_IntervalSubTypeIdSecondPause_ToolTip"
								}
							}
						}
					}
				},

				DetailedChildEditors = (intervalEditor != null) ? new List<ReferenceValueDescription>()
				{
					new ReferenceValueDescription()
					{
						// Evaluated only when intervalEditor is not null, because of the
						// conditional above; otherwise an empty list, not null, is assigned. The
						// KeyValueList here is "Intervals", the same key used by the Intervals
						// field in the first group.
						Uri = intervalEditor.ComponentUri,
						KeyValueList = "Intervals",
						One2Many = true,
						Predicate = new PredicateCollection()
					}
				} : new List<ReferenceValueDescription>(),

				ActionList = new List<ActionDescription>() {
					new ActionDescription()
					{
						// The only action. It belongs to the Commit group and has ActOnPreloaded
						// set to true.
						Label = "Spara",
						LabelTextId = "Text_Editor_BreakRuleConfiguration_Save",
						ActOnPreloaded = true,
						Group = ActionDescription.ActionGroup.Commit
					}
				}
			};

			// Returns the result of CreateItemDescription on the fully configured e, not e itself.
			// Any processing of the groups, fields, delegates and actions set above happens inside
			// that call.
			return e.CreateItemDescription();
		}
	}
}
