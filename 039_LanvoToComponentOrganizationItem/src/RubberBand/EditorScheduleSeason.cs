/*
 * Builds the client editor description for a season schedule item. The editor has three fields: a
 * Name field that serves as the identity, an "Item" date-set season rule, and a hidden "Intervals"
 * list whose entries are edited by a child editor supplied by the caller. It also offers save,
 * delete and reload actions. Three static delegates supply the item identity, the defaults for a
 * new season and the interval children. The interval editor must already exist when Create is
 * called, because its ComponentUri is read while building this editor.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Component.Organization.Items.RubberBand {
	public class EditorScheduleSeason {
        /// <summary>
        /// Identity is read from the item's value list under the key "Id".
        /// </summary>
        static GetIdentity getIdentity = i => i.ValueList["Id"];

		/// <summary>
		/// The argument is ignored, and every new season starts with a placeholder name that the
		/// user is expected to replace.
		/// </summary>
		static NewDefaultValues newDefaultValues = r => {
			return new LanvoTo.WebTime.Bocif.ScheduleSeason{ Name = "<Säsongsnamn>" };
		};

		/// <summary>
		/// The cast throws InvalidCastException for anything other than a ScheduleSeason. Null
		/// Intervals yields an empty list instead of null, and the intervals are copied into a
		/// fresh List&lt;object&gt;.
		/// </summary>
		static GetChildValues getChildValues = (object r) => {
			var children = new List<Object>();
			if (!ReferenceEquals(((LanvoTo.WebTime.Bocif.ScheduleSeason)r).Intervals, null)) {
				foreach(var interval in ((LanvoTo.WebTime.Bocif.ScheduleSeason)r).Intervals) {
				    children.Add(interval);
				}
			}
			return children;
		};

        /// <summary>
        /// The argument must not be null, since its ComponentUri is dereferenced below. It is wired
        /// in twice, as the Intervals field's ChildEditor and as the detailed child editor, and
        /// both places use the key list "Intervals".
        /// </summary>
        public static SimpleClientEditor Create(SimpleClientEditor editorSeasonalScheduleInterval) {
			var editor = new SimpleClientEditor {
				ComponentUri = "LanvoTo.zalnebex.se/RubberBand/EditorScheduleSeason",
				Caption = "Schema för säsong",
				ToolTip = "ToolTip",
				CaptionTextId = "Text_Editor_ScheduleSeason_Caption",
				ToolTipTextId = "Text_Editor_ScheduleSeason_Caption_ToolTip",
			    DescriptionName = new StringValueDescription {Key = "Name"},
				ItemName = null,
				GetIdentity = getIdentity,
				ServiceGets = new ServiceDescriptionGet[0],
				NewDefaultValues = newDefaultValues,
				ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleSeason",
				FieldGroupList = new List<SimpleClientEditorFieldGroup> {
				new SimpleClientEditorFieldGroup {
					GroupName = "Schema för säsong",
					ToolTip = "ToolTip",
					GroupNameTextId = "Text_Editor_ScheduleSeason_GroupName",
					ToolTipTextId = "Text_Editor_ScheduleSeason_GroupName_ToolTip",
					FieldList = new List<SimpleClientEditorFieldDescription> {
						new SimpleClientEditorFieldDescription { //FieldDescription for ScheduleSeason.Name
							// Name is the identity field and must be 2 to 50 characters long.
							ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleSeason",
							FieldName = "Name",
							TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription = new StringValueDescription {
								Label = "Schemanamn",
								IsIdentity = true,
								ToolTip = "Ange säsongsschemats namn.",
								DefaultValue = new TSString(""),
								MaxLen = 50,
								MinLen = 2,
								LabelTextId = "Text_Editor_ScheduleSeason_Name",
								ToolTipTextId = "Text_Editor_ScheduleSeason_Name_ToolTip"
							}
					}, //FieldDescription for ScheduleSeason.Name
						new SimpleClientEditorFieldDescription { //FieldDescription for ScheduleSeason.Item
							ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleSeason",
							FieldName = "Item",
							TSValueTypeName = "M3.Shared.Items.TSDateSet",
							ValueDescription = new DateSetValueDescription {
								Label = "Säsongsregel",
								ToolTip = "Säsongsregel anger för vilka del av året som det här schemat gäller.",
								NamedDateSetURI = "LanvoTo.zalnebex.se/RubberBand/NamedPeriod",
								Operands = DateSetOperands.All,
								LabelTextId = "Text_Editor_ScheduleSeason_Item",
								ToolTipTextId = "Text_Editor_ScheduleSeason_Item_ToolTip"
							}
					}, //FieldDescription for ScheduleSeason.Item
						new SimpleClientEditorFieldDescription { //FieldDescription for ScheduleSeason.Intervals
							ResourceTypeName = "LanvoTo.WebTime.Bocif.ScheduleSeason",
							FieldName = "Intervals",
							TSValueTypeName = "M3.Shared.Items.TSItemList",
							KeyValueList = "Intervals",
							GetChildValues = getChildValues,
							ChildEditor = editorSeasonalScheduleInterval,
							ValueDescription = new ReferenceValueDescription {
								Hidden = true,
								Predicate = new PredicateCollection (
								) //Predicate
							} //ReferenceValueDescription
						} //FieldDescription for ScheduleSeason.Intervals
					} //FieldDescriptionList
				} //SimpleClientEditorFieldGroup
			},
				DetailedChildEditors = new List<ReferenceValueDescription> {
				new ReferenceValueDescription { //DetailedChildEditors.ReferenceValueDescription for ScheduleSeason.SeasonalScheduleInterval
					// This reuses the child editor's own URI, so the detailed child editor and the
					// Intervals field point at the same component. One2Many marks that one season
					// holds several intervals.
					Uri = editorSeasonalScheduleInterval.ComponentUri,
					KeyValueList = "Intervals",
					One2Many = true,
					Predicate = new PredicateCollection (
					) //Predicate
				} //ReferenceValueDescription
			}, //DetailedChildEditors
				ActionList = new List<ActionDescription> { //ActionList for ScheduleSeason
				new ActionDescription {
					// All three actions set ActOnPreloaded to true, and they are distinguished
					// only by their Group of Save, Delete or Reload.
					Label = "Spara",
					LabelTextId = "Text_Editor_ScheduleSeason_Save",
					ActOnPreloaded = true,
					Group = ActionDescription.ActionGroup.Save
				},
				new ActionDescription {
					Label = "Ta bort",
					LabelTextId = "Text_Editor_ScheduleSeason_Delete",
					ActOnPreloaded = true,
					Group = ActionDescription.ActionGroup.Delete
				},
				new ActionDescription {
					Label = "Ångra",
					LabelTextId = "Text_Editor_ScheduleSeason_Reload",
					ActOnPreloaded = true,
					Group = ActionDescription.ActionGroup.Reload
				},
			}, //ActionList
			}.CreateItemDescription();

			// The value returned is what CreateItemDescription produced from the initialized
			// object.
			return editor;
		} //Create
	} //ClassDeclaration
} //Namespace
