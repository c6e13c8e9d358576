/*
 * Builds the editor description used to create and edit an account limit rule configuration, a
 * rule that checks an account's value against a maximum or minimum limit. Create first passes the
 * configuration type and its header type to the type registration call. It then fills in a
 * SimpleClientEditor with a caption, a fixed item name, a factory for new default records, one
 * field group and one save action. Finally it turns that editor into an item description with
 * CreateItemDescription and returns the result. Nothing is kept between calls, so each call builds
 * a fresh description from scratch.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using PRITANEX.Localization;
using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using System.Xml;

namespace LanvoTo.Rule.Account.Limit
{
    /// <summary>
    /// Has no fields, so every piece of editor state lives in the object that Create builds and
    /// returns.
    /// </summary>
    public class AccountLimitRuleEditor
    {
        /// <summary>
        /// uriEditor becomes the editor's ComponentUri unchanged. It is not checked here, so a null
        /// or empty value is passed straight through to the description. Each call registers the
        /// extra types again and builds a new description.
        /// </summary>
        public SimpleClientEditor Create(string uriEditor)
        {
            // Registers the configuration type before any field description names it through
            // typeof(AccountLimitRuleConfiguration).FullName. Each of the two types is passed in
            // its own one-element array.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AccountLimitRuleConfiguration) });
            // Registers the header type as well, because every field except dummyId is addressed
            // through the nested Header object, as in "Header.maxLimit".
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AccountLimitRuleConfigurationHeader) });

            // Only the editor built here is passed on, and only as the input to
            // CreateItemDescription at the end of the method. The caller never receives this
            // object itself.
            SimpleClientEditor editor = new SimpleClientEditor()
            {
                ComponentUri = uriEditor,
                Caption = "Konto begränsning",
                CaptionTextId = "Text_Editor_AccountLimitRuleConfiguration_Caption",
                DescriptionName = new StringValueDescription(),
                ItemName = (r) =>
                {
                    // The r argument is ignored, so every item gets the same display name,
                    // matching the editor caption, whatever record it holds.
                    TSString name = new TSString("Konto begränsning");
                    // A new TSString is created on each call, so no name instance is shared
                    // between items.
                    return name;
                },
                NewDefaultValues = (r) =>
                {
                    // When there is no existing record, a new configuration is built with dummyId
                    // 1, a placeholder description, maxLimit true, and no transfer account or
                    // interval border. The limit is a zero TimeSpan stored as text through
                    // XmlConvert.ToString, which writes TimeSpan.Zero as the duration "PT0S". The
                    // new record therefore starts as a max-limit rule with a zero limit. This
                    // maxLimit value of true differs from the false Default on the maxLimit field
                    // description.
                    if (r == null)
                        return new AccountLimitRuleConfiguration()
                        {
                            dummyId = 1,
                            Header = new AccountLimitRuleConfigurationHeader()
                            {
                                Description = "<Beskrivning>",
                                transferAccount = null,
                                maxLimit = true,
                                limitXmlCoded = XmlConvert.ToString(new TimeSpan(0, 0, 0, 0, 0)),
                                IntervalSubTypeIdBorder = null
                            }
                        };
                    throw new NotImplementedException();
                },
                ResourceTypeName = typeof(AccountLimitRuleConfiguration).FullName,
                FieldGroupList = new List<SimpleClientEditorFieldGroup> { 
                    new SimpleClientEditorFieldGroup { 
                        // Holds all ten editable fields in one expanded group. Each field names
                        // its property by a dotted path from the configuration root, such as
                        // "Header.calcOrder". dummyId is hidden and marked as the identity.
                        // Description may be null and is limited to 0 through 1024 characters.
                        // limitXmlCoded is shown as a TSTimeSpan allowed across the full TimeSpan
                        // range and may not be null. accountToLimit, transferAccount and
                        // diffAccount use AccountMap, and IntervalSubTypeIdBorder uses
                        // ScheduleIntervalTypeMap. Each of these four reference fields has a
                        // predicate that links its own path to the target's Id. The optional ones
                        // are transferAccount, diffAccount and IntervalSubTypeIdBorder, which
                        // carry Nullable set to true. calcOrder defaults to 0 and is bounded to 0
                        // through 100000; its tooltip says lower values are processed first.
                        GroupName = "Inställning för gränsvärde för konto", 
                        GroupNameTextId = "Text_Editor_AccountLimitRuleConfiguration_GroupName", 
                        ToolTipTextId = "Text_Editor_AccountLimitRuleConfiguration_GroupName_ToolTip", 
                        ToolTip = "Den här regeln kontroller ett kontos värde mot ett max- eller min-värde.", 
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>{
                            new SimpleClientEditorFieldDescription{ResourceTypeName = typeof(AccountLimitRuleConfiguration).FullName, FieldName="dummyId", TSValueTypeName="PRITANEX.Shared.Items.TSInt32", 
                                ValueDescription=new Int32ValueDescription() { Hidden=true, IsIdentity=true } },
                            new SimpleClientEditorFieldDescription{ResourceTypeName = typeof(AccountLimitRuleConfiguration).FullName, FieldName = "Header.Description",  TSValueTypeName = typeof(TSString).FullName, 
                                ValueDescription=new StringValueDescription() {
                                    Label = "Beskrivning",
                                    MaxLen = 1024,
                                    MinLen = 0,
                                    Nullable = true,
                                    ToolTip = "Skriv en text som ger bra stöd för minnet!",
                                    LabelTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_Description",
                                    ToolTipTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_Description_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription{ResourceTypeName = typeof(AccountLimitRuleConfiguration).FullName, FieldName = "Header.accountToLimit", FieldName_ReferenceMap=ReferenceMapCollection.AccountMap, TSValueTypeName = "PRITANEX.Shared.Items.TSRef", 
                                ValueDescription=new ReferenceValueDescription() {
                                    Label = "Konto att kontrollera",
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.accountToLimit", "Id") }),
                                    ToolTip = "Anger vilket konto som skall kontrolleras.",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister",
                                    LabelTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_AccountToLimit",
                                    ToolTipTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_AccountToLimit_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription{ResourceTypeName = typeof(AccountLimitRuleConfiguration).FullName, FieldName = "Header.maxLimit", TSValueTypeName = "PRITANEX.Shared.Items.TSBool", 
                                ValueDescription=new BoolValueDescription() {
                                    Label = "Gränsvärde är det maximala tillåtna värdet.",
                                    ToolTip = "Om vald anger gränsvärde det maximalt tillåtna värdet, annars anger gränsvärdet det minsta tillåtna värdet.",
                                    Default = new TSBool(false),
                                    LabelTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_MaxLimit",
                                    ToolTipTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_MaxLimit_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription{ResourceTypeName = typeof(AccountLimitRuleConfiguration).FullName, FieldName = "Header.limitXmlCoded", TSValueTypeName = "PRITANEX.Shared.Items.TSTimeSpan", 
                                ValueDescription=new TimeSpanValueDescription() {
                                    Label = "Gränsvärde",
                                    Nullable = false,
                                    Min = new TSTimeSpan(System.TimeSpan.MinValue),
                                    Max = new TSTimeSpan(System.TimeSpan.MaxValue),
                                    LabelTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_LimitXmlCoded",
                                    ToolTipTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_LimitXmlCoded_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription{ResourceTypeName = typeof(AccountLimitRuleConfiguration).FullName, FieldName = "Header.transferAccount", FieldName_ReferenceMap=ReferenceMapCollection.AccountMap, TSValueTypeName = "PRITANEX.Shared.Items.TSRef", 
                                ValueDescription=new ReferenceValueDescription() {
                                    Label = "Avrundningskonto (absolutbelopp)",
                                    Nullable=true,
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.transferAccount", "Id") }),
                                    ToolTip = "Om ett konto anges här kommer det överskjutande eller underskjutande absolutbeloppet av värdet att överförs till här angivet konto.",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister",
                                    LabelTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_TransferAccount",
                                    ToolTipTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_TransferAccount_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription{ResourceTypeName = typeof(AccountLimitRuleConfiguration).FullName, FieldName = "Header.diffAccount", FieldName_ReferenceMap=ReferenceMapCollection.AccountMap, TSValueTypeName = "PRITANEX.Shared.Items.TSRef", 
                                ValueDescription=new ReferenceValueDescription() {
                                    Label = "Avrundningskonto (med tecken)",
                                    Nullable=true,
                                    One2Many = true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.diffAccount", "Id") }),
                                    ToolTip = "Om ett konto anges här kommer det överskjutande eller underskjutande värdet att överförs till här angivet konto.",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister",
                                    LabelTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_DiffAccount",
                                    ToolTipTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_DiffAccount_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription{ResourceTypeName = typeof(AccountLimitRuleConfiguration).FullName, FieldName = "Header.IntervalSubTypeIdBorder", FieldName_ReferenceMap=ReferenceMapCollection.ScheduleIntervalTypeMap, TSValueTypeName = "PRITANEX.Shared.Items.TSRef", 
                                ValueDescription=new ReferenceValueDescription() {
                                    Label = "Schemintervall för avstämingspunkt",
                                    One2Many = true,
                                    Nullable=true,
                                    Predicate = new PredicateCollection(new Relation[] { new Relation("Header.IntervalSubTypeIdBorder", "Id") }),
                                    ToolTip = "Anger schemaintervall för avstämningspunkt",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/ScheduleIntervalType",
                                    LabelTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_IntervalSubTypeIdBorder",
                                    ToolTipTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_IntervalSubTypeIdBorder_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription{ResourceTypeName = typeof(AccountLimitRuleConfiguration).FullName, FieldName = "Header.generateWarning", TSValueTypeName = "PRITANEX.Shared.Items.TSBool", 
                                ValueDescription=new BoolValueDescription() {
                                    Label = "Överföring måste godkännas",
                                    Default = new TSBool(false),
                                    LabelTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_GenerateWarning",
                                    ToolTipTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_GenerateWarning_ToolTip"
                                }
                            },
                            new SimpleClientEditorFieldDescription{ResourceTypeName = typeof(AccountLimitRuleConfiguration).FullName, FieldName = "Header.calcOrder", TSValueTypeName = "PRITANEX.Shared.Items.TSInt32", 
                                ValueDescription=new Int32ValueDescription() { 
                                    Label = "Beräkningsordning",
                                    ToolTip = "Anger i vilken ordning som de olika reglerna skall behandlas, lägre värde behandlas före högre värde.",
                                    Default = new TSInt32(0),
                                    Max = new TSInt32(100000),
                                    Min = new TSInt32(0),
                                    LabelTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_CalcOrder",
                                    ToolTipTextId = "Text_Editor_AccountLimitRuleConfiguration_Header_CalcOrder_ToolTip"
                                }
                            },
                          }
                    }
                },
                DetailedChildEditors = new List<ReferenceValueDescription>(),
                ActionList = new List<ActionDescription>() {
                    new ActionDescription() { 
                                // The only action in the list. It is a regular-group save that
                                // acts on the preloaded item, so it works on the record the editor
                                // already has loaded. It carries its own label text id, like the
                                // other user-facing texts here.
                                Label = "Spara", 
                                ActOnPreloaded = true, 
                                Group = ActionDescription.ActionGroup.Regular,
                                LabelTextId = "Text_Editor_AccountLimitRuleConfiguration_Save"
                            }
                }
            };

            // Turns the configured editor into the SimpleClientEditor that is returned. The field
            // list, default factory and save action all reach the caller only through this result.
            SimpleClientEditor resultat = editor.CreateItemDescription();
            // Hands the caller the result of CreateItemDescription, not the editor built in this
            // method.
            return resultat;
        }
    }
}
