/*
 * Builds the client editor description for account coding rule terms. A static constructor
 * registers display names for the usage enum. Create then registers the configuration, header and
 * term types, sets up one field group of six term fields and three actions, and returns the result
 * of CreateItemDescription. Every editor created shares two static delegates: one gives the fixed
 * item name, the other resets a new term to starting values. For order and factor, those starting
 * values match the Default values declared in the field list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using PRITANEX.Shared.Items;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;


namespace LanvoTo.Rule.AccountCoding {
	public class AccountCodingRuleTermEditor {

        /// <summary>
        /// Ignores its argument and gives every item the same name, equal to the editor caption.
        /// </summary>
        private static ToItemName m = delegate(object r) {
            return new TSString("Omkonteringstermer");
        };


        /// <summary>
        /// Fills a new term in place and returns the same object. The argument must be an
        /// AccountCodingRuleTerm, since the as cast yields null for any other type.
        /// </summary>
        private static NewDefaultValues n = delegate(object r) {
            AccountCodingRuleTerm t = r as AccountCodingRuleTerm;
            t.dummyId = 0;
            t.order = 0;
            t.accountId = null;
            // Starts at 1, the same as the factor field's Default, so a fresh term counts its
            // account unscaled.
            t.factor = 1;
            // Set explicitly because IfLessThanZero is the enum's first member and so its zero
            // default value.
            t.usage = AccountCodingTermUsage.IfGreaterThanZero;
            t.accountIdCounterPart = null;
            return t;
        };

        /// <summary>
        /// Runs before the first instance is created. So the usage names are registered before
        /// Create builds the usage field from LocalizedEnum.GetNames and GetIdentifiers.
        /// </summary>
        static AccountCodingRuleTermEditor() {
            LocalizedEnum.RegisterType<AccountCodingTermUsage>(new Dictionary<AccountCodingTermUsage, string>() {
                {AccountCodingTermUsage.IfGreaterThanZero, "Om Över Noll"},
                {AccountCodingTermUsage.IfLessThanZero, "Om Under Noll"},
            });
        }

        /// <summary>
        /// Only ComponentUri comes from the caller; every other setting in the description is
        /// fixed.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor) {

            // These registrations run on every Create call, before the description is built.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AccountCodingRuleConfiguration) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AccountCodingRuleConfigurationHeader) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AccountCodingRuleTerm) });

            // Both account fields reference the same account register through AccountMap. Each
            // uses a predicate relating the term field to the target's Id. Only the counter
            // account is marked Nullable, although the defaults delegate starts both as null.
            // Factor accepts -1000 to 1000 and order 0 to 1000.
            SimpleClientEditor ie = new SimpleClientEditor() {
                ComponentUri = uriEditor,
                Caption = "Omkonteringstermer",
                CaptionTextId = "Text_Editor_AccountCodingRuleTerm_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = m,
                NewDefaultValues = n,
                ResourceTypeName = typeof(AccountCodingRuleTerm).FullName,

                FieldGroupList = new List<SimpleClientEditorFieldGroup>() {
                    new SimpleClientEditorFieldGroup() {
                        GroupName = "Termer för tidbanksintervall",
                        GroupNameTextId = "Text_Editor_AccountCodingRuleTerm_GroupName",
                        Collapsed = false,
						FieldList = new List<SimpleClientEditorFieldDescription>() {
							new SimpleClientEditorFieldDescription() {
								// Hidden and marked as identity; new terms get 0 here from the
								// defaults delegate.
								ResourceTypeName = typeof(AccountCodingRuleTerm).FullName,
								FieldName = "dummyId",
								TSValueTypeName = typeof(TSInt32).FullName,
								ValueDescription = new Int32ValueDescription() {
									Hidden = true,
									IsIdentity = true,
								}
							}, // dummyId
							new SimpleClientEditorFieldDescription() {
								ResourceTypeName = typeof(AccountCodingRuleTerm).FullName,
								FieldName = "order",
								TSValueTypeName = typeof(TSInt32).FullName,
								ValueDescription = new Int32ValueDescription() {
									Label = "Beräkningsordning",
									LabelTextId = "Text_Editor_AccountCodingRuleTerm_Order",
									Default = new TSInt32(0),
									ToolTip = "Anger i vilken ordning som termerna skall behandlas, lägre värde behandlas före högre värde.",
									ToolTipTextId = "Text_Editor_AccountCodingRuleTerm_Order_ToolTip",
									Max = new TSInt32(1000),
									Min = new TSInt32(0),
								}
							}, // order
							new SimpleClientEditorFieldDescription() {
								ResourceTypeName = typeof(AccountCodingRuleTerm).FullName,
								FieldName = "accountId",
								FieldName_ReferenceMap = ReferenceMapCollection.AccountMap,
								TSValueTypeName = typeof(TSRef).FullName,
								ValueDescription = new ReferenceValueDescription() {
									Label = "Konto",
									LabelTextId = "Text_Editor_AccountCodingRuleTerm_AccountId",
									ToolTip = "Konto",
									ToolTipTextId = "Text_Editor_AccountCodingRuleTerm_AccountId_ToolTip",
									Uri = "LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister",
									One2Many = true,
									Predicate = new PredicateCollection(new Relation[] {
										new Relation("accountId", "Id"),
									}),
								}
							}, // accountId
							new SimpleClientEditorFieldDescription() {
								ResourceTypeName = typeof(AccountCodingRuleTerm).FullName,
								FieldName = "factor",
								TSValueTypeName = typeof(TSDecimal).FullName,
								ValueDescription = new DecimalValueDescription() {
									Label = "Faktor",
									LabelTextId = "Text_Editor_AccountCodingRuleTerm_Factor",
									Default = new TSDecimal(1m),
									ToolTip = "Parametern Faktor anger det värde som kontot skall multipliceras med.",
									ToolTipTextId = "Text_Editor_AccountCodingRuleTerm_Factor_ToolTip",
									Min = new TSDecimal(-1000m),
									Max = new TSDecimal(1000m),
								}
							}, // factor
							new SimpleClientEditorFieldDescription() {
								ResourceTypeName = typeof(AccountCodingRuleTerm).FullName,
								FieldName = "usage",
								TSValueTypeName = typeof(TSEnum).FullName,
								ValueDescription = new EnumValueDescription() {
									Label = "Används om",
									LabelTextId = "Text_Editor_AccountCodingRuleTerm_Usage",
									ToolTip = "Används för att tala om ifall kontot måste vara större än noll för att tas med",
									ToolTipTextId = "Text_Editor_AccountCodingRuleTerm_Usage_ToolTip",
									Values = new List<string>(LocalizedEnum.GetNames(typeof(AccountCodingTermUsage))),
									ValueIdentifiers = new List<string>(LocalizedEnum.GetIdentifiers(typeof(AccountCodingTermUsage))),
									ValueTextDomain = AccountCodingRuleEnumsTxt.ResourceManager.BaseName,
								}
							}, // usage
							new SimpleClientEditorFieldDescription() {
								ResourceTypeName = typeof(AccountCodingRuleTerm).FullName,
								FieldName = "accountIdCounterPart",
								FieldName_ReferenceMap = ReferenceMapCollection.AccountMap,
								TSValueTypeName = typeof(TSRef).FullName,
								ValueDescription = new ReferenceValueDescription() {
									Label = "Motkonto",
									LabelTextId = "Text_Editor_AccountCodingRuleTerm_AccountIdCounterPart",
									ToolTip = "Motkonto",
									ToolTipTextId = "Text_Editor_AccountCodingRuleTerm_AccountIdCounterPart_ToolTip",
									Uri = "LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister",
									One2Many = true,
									Predicate = new PredicateCollection(new Relation[] {
										new Relation("accountIdCounterPart", "Id"),
									}),
									Nullable = true,
								}
							}, // accountIdCounterPart
						} // FieldList
					}
				}, // FieldGroupList
				ActionList = new List<ActionDescription>() {
					new ActionDescription() {
						// All three actions act on preloaded data and differ by group: save uses
						// LocalDataManage, new term uses CreateNew and delete uses
						// CreateNewDelete.
						Label="Spara",
						ActOnPreloaded = true,
						Group = ActionDescription.ActionGroup.LocalDataManage,
						LabelTextId="Text_Editor_AccountCodingRuleTerm_Save",
					},
					new ActionDescription() {
						Label="Ny term",
						ActOnPreloaded = true,
						Group = ActionDescription.ActionGroup.CreateNew,
						LabelTextId="Text_Editor_AccountCodingRuleTerm_New",
					},
					new ActionDescription() {
						Label="Ta bort",
						ActOnPreloaded = true,
						Group = ActionDescription.ActionGroup.CreateNewDelete,
						LabelTextId="Text_Editor_AccountCodingRuleTerm_Delete",
					},
				},
			};

			// The caller receives the editor produced by CreateItemDescription from the configured
			// description ie.
			return ie.CreateItemDescription();
		}



	}
}
