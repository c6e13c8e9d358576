/*
 * Builds the client editor description for unit account terms of type TimeBankRuleUnitTerm, each
 * pairing a nullable unit account reference with a factor held as a time span. Create registers
 * the term and configuration types and fills in a SimpleClientEditor with captions, a
 * default-value delegate, one field group and three actions. It then returns what
 * CreateItemDescription yields.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using PRITANEX.Shared.Items;
using System.Xml;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.TimeBank.Account
{
	public class TimeBankRuleUnitTermEditor
	{
		/// <summary>
		/// uriEditor becomes the editor's ComponentUri, and everything else in the description is
		/// fixed.
		/// </summary>
		public SimpleClientEditor Create(string uriEditor)
		{
			// Registers the configuration, header and unit term types one array at a time on every
			// call, before the editor that names them is built.
			RegistrateExtraTypes.Registrate(new Type[] { typeof(TimeBankRuleConfiguration) });
			RegistrateExtraTypes.Registrate(new Type[] { typeof(TimeBankRuleConfigurationHeader) });
			RegistrateExtraTypes.Registrate(new Type[] { typeof(TimeBankRuleUnitTerm) });
			SimpleClientEditor boc;
			SimpleClientEditor sce;
			sce = new SimpleClientEditor()
			{
				ComponentUri = uriEditor,
				Caption = "Enhetskontotermer",
				CaptionTextId = "Text_Editor_TimeBankRuleUnitTerm_Caption",
				// Description for the component item.
				DescriptionName = new StringValueDescription(),
				// Delegate for setting component item name.
				ItemName = (r) => new TSString("Enhetskontotermer"),
				// Delegate for setting default values when creating new events.
				NewDefaultValues = (r) => {
					// The delegate casts the item it receives to TimeBankRuleUnitTerm, sets its
					// fields in place and returns that same object.
					TimeBankRuleUnitTerm d = r as TimeBankRuleUnitTerm;
					d.dummyId = 0;
					// The factor is stored as a string in XML duration form. XmlConvert.ToString
					// of a one-hour TimeSpan gives "PT1H", the same hour as the field's Default of
					// 60 minutes, while the field itself is described as TSTimeSpan.
					d.factor = XmlConvert.ToString(new TimeSpan(1, 0, 0));
					// accountId starts empty, and the reference field below accepts that through
					// Nullable = true.
					d.accountId = null;
					return d;
				},
				// Specifies the resource type to create.
				ResourceTypeName = typeof(TimeBankRuleUnitTerm).FullName,
				
				FieldGroupList = new List<SimpleClientEditorFieldGroup>{
					new SimpleClientEditorFieldGroup{ 
						// One expanded group holds the hidden dummyId, the unit account reference
						// and the factor. The client bounds the factor from -1000 to 2000 hours,
						// so an entry of 01:30 in hh:mm form is a factor of 1.5 hours.
						GroupName = "Inställning enhetskontoterm",
						GroupNameTextId = "Text_Editor_TimeBankRuleUnitTerm_GroupName",
						Collapsed = false,
						FieldList = new List<SimpleClientEditorFieldDescription>{
							new SimpleClientEditorFieldDescription{
								// dummyId is hidden and marked IsIdentity, so it is never offered
								// for editing.
								ResourceTypeName = typeof(TimeBankRuleUnitTerm).FullName,
								FieldName = "dummyId",
								TSValueTypeName = typeof(TSInt32).FullName,
								ValueDescription = new Int32ValueDescription{ 
									Hidden = true,
									IsIdentity = true,
								},
							},
							new SimpleClientEditorFieldDescription{
								ResourceTypeName = typeof(TimeBankRuleUnitTerm).FullName,
								FieldName = "accountId",
								FieldName_ReferenceMap = ReferenceMapCollection.AccountMap,
								TSValueTypeName = typeof(TSRef).FullName,
								ValueDescription = new ReferenceValueDescription{
									Label = "Enhetskonto",
									LabelTextId = "Text_Editor_TimeBankRuleUnitTerm_AccountId",
									One2Many = true,
									Predicate = new PredicateCollection(new Relation("accountId", "Id")),
									Nullable = true,
									ToolTip = "Enhetsonto",
									ToolTipTextId = "Text_Editor_TimeBankRuleUnitTerm_AccountId_ToolTip",
									Uri = "LanvoTo.zalnebex.se/RubberBand/UnitAccountRegister",
								},
							},
							new SimpleClientEditorFieldDescription{
								ResourceTypeName = typeof(TimeBankRuleUnitTerm).FullName,
								FieldName = "factor",
								TSValueTypeName = typeof(TSTimeSpan).FullName,
								ValueDescription = new TimeSpanValueDescription{
									Label = "Faktor [hh:mm]",
									ToolTip = "Parametern Faktor anger det värde som kontot skall multipliceras med.",
									Nullable = false,
									Default = new TSTimeSpan(TimeSpan.FromMinutes(60)),
									LabelTextId = "Text_Editor_TimeBankRuleUnitTerm_Factor",
									ToolTipTextId = "Text_Editor_TimeBankRuleUnitTerm_Factor_ToolTip",
									Min = new TSTimeSpan(TimeSpan.FromHours(-1000)),
									Max = new TSTimeSpan(TimeSpan.FromHours(2000)),
								},
							},
						},
					},
				},
				ActionList = new List<ActionDescription>{
					new ActionDescription{
						// The save, add and delete actions all set ActOnPreloaded and are told
						// apart only by their Group.
						Label = "Spara",
						LabelTextId = "Text_Editor_TimeBankRuleUnitTerm_Save",
						ActOnPreloaded = true,
						Group = ActionDescription.ActionGroup.Save,
					},
					new ActionDescription{
						Label = "Ny term",
						LabelTextId = "Text_Editor_TimeBankRuleUnitTerm_New",
						ActOnPreloaded = true,
						Group = ActionDescription.ActionGroup.Add,
					},
					new ActionDescription{
						Label = "Ta bort",
						LabelTextId = "Text_Editor_TimeBankRuleUnitTerm_Delete",
						ActOnPreloaded = true,
						Group = ActionDescription.ActionGroup.Delete,
					},
				},
			};
			// Create returns whatever CreateItemDescription yields from the configured editor.
			boc = sce.CreateItemDescription();
			return boc;
		}
	}
}
