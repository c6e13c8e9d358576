/*
 * Builds the client editor description for rule terms of type TimeBankRuleTerm, each pairing an
 * account reference with a decimal factor. Create registers the term and configuration types and
 * fills in a SimpleClientEditor with captions, a default-value delegate, one field group and three
 * actions. It then returns what CreateItemDescription yields.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Contracts;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Rule.TimeBank.Account
{
	public class TimeBankRuleTermEditor
	{
		/// <summary>
		/// uriEditor becomes the editor's ComponentUri, and everything else in the description is
		/// fixed.
		/// </summary>
		public SimpleClientEditor Create(string uriEditor)
		{
			// Registers the configuration, header and term types one array at a time on every
			// call, before the editor that names them is built.
			RegistrateExtraTypes.Registrate(new Type[] { typeof(TimeBankRuleConfiguration) });
			RegistrateExtraTypes.Registrate(new Type[] { typeof(TimeBankRuleConfigurationHeader) });
			RegistrateExtraTypes.Registrate(new Type[] { typeof(TimeBankRuleTerm) });
			SimpleClientEditor boc;
			SimpleClientEditor sce;
			sce = new SimpleClientEditor()
			{
				ComponentUri = uriEditor,
				Caption = "Kontotermer",
				CaptionTextId = "Text_Editor_TimeBankRuleTerm_Caption",
				// Description for the component item.
				DescriptionName = new StringValueDescription(),
				// Delegate for setting component item name.
				ItemName = (r) => new TSString("Kontotermer"),
				// Delegate for setting default values when creating new events.
				NewDefaultValues = (r) => {
					// The delegate casts the item it receives to TimeBankRuleTerm, sets its fields
					// in place and returns that same object.
					TimeBankRuleTerm d = r as TimeBankRuleTerm;
					d.dummyId = 0;
					// A factor of 1 matches the field's Default below, so a new term starts at 1
					// whichever default the client applies.
					d.factor = 1;
					// No account is chosen yet, and the user picks one through the accountId
					// reference field.
					d.accountId = null;
					return d;
				},
				// Specifies the resource type to create.
				ResourceTypeName = typeof(TimeBankRuleTerm).FullName,
				
				FieldGroupList = new List<SimpleClientEditorFieldGroup>{
					new SimpleClientEditorFieldGroup{ 
						// All three fields sit in one expanded group: the hidden dummyId, the
						// accountId reference and the factor, which the client bounds to the range
						// -1000 through 1000.
						GroupName = "Inställning kontoterm",
						GroupNameTextId = "Text_Editor_TimeBankRuleTerm_GroupName",
						Collapsed = false,
						FieldList = new List<SimpleClientEditorFieldDescription>{
							new SimpleClientEditorFieldDescription{
								// dummyId is hidden and marked IsIdentity, so it is never offered
								// for editing.
								ResourceTypeName = typeof(TimeBankRuleTerm).FullName,
								FieldName = "dummyId",
								TSValueTypeName = typeof(TSInt32).FullName,
								ValueDescription = new Int32ValueDescription{ 
									Hidden = true,
									IsIdentity = true,
								},
							},
							new SimpleClientEditorFieldDescription{
								ResourceTypeName = typeof(TimeBankRuleTerm).FullName,
								FieldName = "accountId",
								FieldName_ReferenceMap = ReferenceMapCollection.AccountMap,
								TSValueTypeName = typeof(TSRef).FullName,
								ValueDescription = new ReferenceValueDescription{
									Label = "Konto",
									LabelTextId = "Text_Editor_TimeBankRuleTerm_AccountId",
									One2Many = true,
									Predicate = new PredicateCollection(new Relation("accountId", "Id")),
									ToolTip = "Konto",
									ToolTipTextId = "Text_Editor_TimeBankRuleTerm_AccountId_ToolTip",
									Uri = "LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister",
								},
							},
							new SimpleClientEditorFieldDescription{
								ResourceTypeName = typeof(TimeBankRuleTerm).FullName,
								FieldName = "factor",
								TSValueTypeName = typeof(TSDecimal).FullName,
								ValueDescription = new DecimalValueDescription{
									Label = "Faktor",
									Default = new TSDecimal(1m),
									ToolTip = "Parametern Faktor anger det värde som kontot skall multipliceras med.",
									LabelTextId = "Text_Editor_TimeBankRuleTerm_Factor",
									ToolTipTextId = "Text_Editor_TimeBankRuleTerm_Factor_ToolTip",
									Min = new TSDecimal(-1000m),
									Max = new TSDecimal(1000m),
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
						LabelTextId = "Text_Editor_TimeBankRuleTerm_Save",
						ActOnPreloaded = true,
						Group = ActionDescription.ActionGroup.Save,
					},
					new ActionDescription{
						Label = "Ny term",
						LabelTextId = "Text_Editor_TimeBankRuleTerm_New",
						ActOnPreloaded = true,
						Group = ActionDescription.ActionGroup.Add,
					},
					new ActionDescription{
						Label = "Ta bort",
						LabelTextId = "Text_Editor_TimeBankRuleTerm_Delete",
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
