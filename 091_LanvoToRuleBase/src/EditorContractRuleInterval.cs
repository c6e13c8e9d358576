/*
 * Builds the descriptor for a generic client editor that lists, creates, saves and deletes
 * contract rule interval links, each held in a ContractRuleIntervalWithId wrapper. Create
 * registers the wrapper types, fills a SimpleClientEditor with one field group, three actions and
 * two delegates, and returns what CreateItemDescription makes of it. The two delegates are static
 * and shared by every descriptor built. One gives each item the same name. The other fills a new
 * wrapper with defaults whose nested objects give the dotted field paths something to resolve
 * through.
 */
using System.Collections.Generic;
using PRITANEX.Localization;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.DateSet;

namespace LanvoTo.Rule.Base
{
    public class EditorContractRuleInterval
    {
        /// <summary>
        /// Ignores the resource it receives, so every row gets the same fixed name.
        /// </summary>
        static ToItemName _ToItemName =
            (resource) =>
            {
                return new TSString("Regelkoppling");
            };

        /// <summary>
        /// Expects the object handed in to be a ContractRuleIntervalWithId and fills it in place.
        /// With any other type the as-cast yields null and the first assignment below throws.
        /// </summary>
        static NewDefaultValues _NewDefaultValues =
            (r) =>
            {
                var t2 = r as ContractRuleIntervalWithId;
                // Sets the hidden identity field, the first entry in the field list, to zero.
                t2.dummyId = 0;
                // Each nested object is created empty, so the paths ContractRuleInterval.Item.Id,
                // .RegistrationReason.Id and .ScheduleInterval.Id have an object to resolve
                // through. Specified is set to true so that the standard interval, starting at
                // Unknown, counts as given; this matches the IsSpecified path of the enum field.
                t2.ContractRuleInterval = new ContractRuleInterval
                {
                    ScheduleStandardInterval = ScheduleStandardIntervalType.Unknown,
                    ScheduleStandardIntervalSpecified = true,
                    Item = new Account(),
                    RegistrationReason = new RegistrationReason(),
                    ScheduleInterval = new ScheduleIntervalType(),
                };
                // Returns the same instance that was passed in.
                return t2;
            };

        /// <summary>
        /// Registers the wrapper and the identifier type before building the descriptor, and builds
        /// a new descriptor on every call.
        /// </summary>
        public static SimpleClientEditor Create()
        {
            LanvoTo.Items.Rubberband.RegistrateExtraTypes.Registrate(typeof(Identifiers));
            RegistrateExtraTypes.Registrate(typeof(ContractRuleIntervalWithId));

            // The ResourceTypeName strings here and in every field must stay equal to the full
            // name of ContractRuleIntervalWithId, and each FieldName is a dotted path starting
            // from that class. Renaming the class, its namespace or its fields therefore means
            // changing these strings too.
            return new SimpleClientEditor()
            {
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/ContractRuleInterval",
                Caption = "Regelkopplingar",
                CaptionTextId = "Text_EditorContractRule_Caption",
                ToolTip = "",
                ToolTipTextId = "Text_EditorContractRule_ToolTip",
                ItemName = _ToItemName,
                NewDefaultValues = _NewDefaultValues,
                ResourceTypeName = "LanvoTo.Rule.Base.ContractRuleIntervalWithId",
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
					{
						// The single group holds every field and starts expanded. Each label and
						// tooltip has both plain Swedish text and a text id.
						GroupName = "Regelkopplingar",
						GroupNameTextId = "Text_EditorContractRule_GroupName",
						ToolTip = "Regelkopplingar",
						ToolTipTextId = "Text_EditorContractRule_ToolTipGroupName",
						Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription> 
						{
							new SimpleClientEditorFieldDescription
							{
								// Of the reference fields, schedule interval and account are
								// One2Many, while only the registration reason is Nullable. Only
								// the schedule interval passes a reference map. Each Predicate
								// relates the field's path to the referenced item's Id. The enum
								// field builds its name list and its identifier list from the same
								// enum type, so both lists describe the same enum.
								ResourceTypeName = "LanvoTo.Rule.Base.ContractRuleIntervalWithId",
								FieldName = "dummyId",
								TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
								ValueDescription = new Int32ValueDescription
								{
									IsIdentity = true,
									Hidden = true,
								},
							},
							new SimpleClientEditorFieldDescription
							{
								ResourceTypeName = "LanvoTo.Rule.Base.ContractRuleIntervalWithId",
								FieldName = "ContractRuleInterval.ScheduleInterval.Id",
								FieldName_ReferenceMap = ReferenceMapCollection.ScheduleIntervalTypeMap,
								TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
								ValueDescription = new ReferenceValueDescription
								{
									Label = "Intervall",
									LabelTextId = "Text_EditorContractRule_ScheduleInterval",
									One2Many = true,
									Predicate = new PredicateCollection
									{
										new Relation("ContractRuleInterval.ScheduleInterval.Id", "Id"),
									},
									ToolTip = "Intervall",
									ToolTipTextId = "Text_EditorContractRule_ToolTipScheduleInterval",
									Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
								},
							},
							new SimpleClientEditorFieldDescription
							{
								ResourceTypeName = "LanvoTo.Rule.Base.ContractRuleIntervalWithId",
								FieldName = "ContractRuleInterval.ScheduleStandardInterval",
								FieldName_IsSpecified = "ContractRuleInterval.ScheduleStandardIntervalSpecified",
								TSValueTypeName = "PRITANEX.Shared.Items.TSEnum",
								ValueDescription = new EnumValueDescription
								{
									Label = "Standardintervalltyp",
									LabelTextId = "Text_EditorContractRule_ScheduleStandardInterval",
									ToolTip = "Standardintervalltyp",
									ToolTipTextId = "Text_EditorContractRule_ToolTipScheduleStandardInterval",
                                    Hidden = false,
                                    Nullable = false,
                                    Values = new List<string>(LocalizedEnum.GetNames(typeof(ScheduleStandardIntervalType))),
                                    ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(ScheduleStandardIntervalType))),
								},
							},
							new SimpleClientEditorFieldDescription
							{
								ResourceTypeName = "LanvoTo.Rule.Base.ContractRuleIntervalWithId",
								FieldName = "ContractRuleInterval.Item.Id",
								TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
								ValueDescription = new ReferenceValueDescription
								{
									Label = "Konto",
									LabelTextId = "Text_EditorContractRule_Account",
									One2Many = true,
									Predicate = new PredicateCollection
									{
										new Relation("ContractRuleInterval.Item.Id", "Id"),
									},
									ToolTip = "",
									ToolTipTextId = "Text_EditorContractRule_ToolTipAccount",
									Uri = "LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister",
								},
							},
							new SimpleClientEditorFieldDescription
							{
								ResourceTypeName = "LanvoTo.Rule.Base.ContractRuleIntervalWithId",
								FieldName = "ContractRuleInterval.RegistrationReason.Id",
								TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
								ValueDescription = new ReferenceValueDescription
								{
									Label = "Orsakskod",
									LabelTextId = "Text_EditorContractRule_RegistrationReason",
									Nullable = true,
									Predicate = new PredicateCollection
									{
										new Relation("ContractRuleInterval.RegistrationReason.Id", "Id"),
									},
									ToolTip = "Orsakskod",
									ToolTipTextId = "Text_EditorContractRule_ToolTipRegistrationReason",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/RegistrationReasonList",
								},
							},
						},
					},
                },
                DetailedChildEditors = new List<ReferenceValueDescription>()
                {

                },
                ChildEditors = new List<ReferenceValueDescription>()
                {

                },
                ActionList = new List<ActionDescription>
                {
                    new ActionDescription
                    {
                        // New, Save and Delete each set ActOnPreloaded. Only New carries a
                        // ConstructionRelations list, and that list is empty.
                        Label = "Nytt intervall",
                        LabelTextId = "Text_EditorContractRule_New",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.New,
                        ConstructionRelations = new List<ConstructionRelation>(),
                    },
                    new ActionDescription
                    {
                        Label = "Spara",
                        LabelTextId = "Text_EditorContractRule_Save",
                        Group = ActionDescription.ActionGroup.Save,
                        ActOnPreloaded = true,
                    },
                    new ActionDescription
                    {
                        Label = "Ta bort",
                        LabelTextId = "Text_EditorContractRule_Delete",
                        Group = ActionDescription.ActionGroup.Delete,
                        ActOnPreloaded = true,
                    },
                },
            }.CreateItemDescription();
        }

    }
}
