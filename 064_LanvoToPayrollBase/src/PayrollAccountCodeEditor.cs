/*
 * Builds the description of a client editor for PayrollAccountCode records through one static
 * method, Create, which takes the editor's own uri. Create first registers PayrollBaseConfig as an
 * extra type. It then fills a SimpleClientEditor in one object initializer with a caption, a fixed
 * item name, a factory for new records, a single field group and four actions. What Create returns
 * is the result of calling CreateItemDescription on that editor. The factory's enum starting
 * values are the same ones the matching field descriptions name as Default, so a new record and
 * the form begin on the same choices.
 */
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Items.Rubberband;

namespace LanvoTo.Payroll.Base
{
    /// <summary>
    /// Basklass för att skapa en editor för PayrollAccountCode.
    /// </summary>
    public class PayrollAccountCodeEditor
    {
        /// <summary>
        /// Skapa en editor med relevanta fält för PayrollAccountCode. 
        /// Lämplig att användas i alla löneexporter.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static SimpleClientEditor Create(string uri)
        {
            // Runs on every call to Create, before the editor object is built. PayrollBaseConfig
            // is therefore already registered when CreateItemDescription runs at the end of the
            // initializer below.
            RegistrateExtraTypes.Registrate(new[]{typeof(PayrollBaseConfig)});

            // Every setting goes into this one object initializer. CreateItemDescription is called
            // only after each property, field and action below has been assigned. Its result, not
            // the SimpleClientEditor built here, is what Create hands back to the caller.
            return new SimpleClientEditor()
            {
                ComponentUri = uri,

                Caption = "Löneöverföring Parametrar" ,
                CaptionTextId = "Text_Editor_AccountCode_Caption",

                ToolTip = "Parametrar",
                ToolTipTextId = "Text_Editor_AccountCode_Caption_ToolTip",

                DescriptionName = new PRITANEX.Shared.Items.StringValueDescription()
                    {
                        Key = "NameX"
                    },

                ItemName = r =>
                    {
                        // The argument r is never read, so every item gets the same fixed label
                        // whatever its content.
                        return new PRITANEX.Shared.Items.TSString("Parametrar");
                    },

                ResourceTypeName = "LanvoTo.WebTime.Bocif.PayrollAccountCode",

                NewDefaultValues = r =>
                    {
                        // typecasta, sätt default-värden som behövs.

                        var m = r as PayrollAccountCode;

                        // The as cast yields null when r is not a PayrollAccountCode, and then
                        // this first assignment throws NullReferenceException. Otherwise the
                        // record gets a fresh, non-null Account, which the Account.Id reference
                        // field further down reads through.
                        m.Account = new Account();
                        // Code and Description start as empty strings rather than null. The Code
                        // field below is described as non-nullable with MaxLen 50, and Description
                        // as nullable with MaxLen 500.
                        m.Code = "";
                        m.Description = "";
                        // A record made by this factory starts out active.
                        m.IsActive = true;
                        // Each value set in this factory is paired with its Specified flag set to
                        // true. The field descriptions below name these same flags in
                        // FieldName_IsSpecified, so each value and its flag are described
                        // together.
                        m.IsActiveSpecified = true;
                        // EachTransaction, Period, NearestQuarter and Hours are the same values
                        // that the Grouping, Period, RoundOffRule and Unit fields give as Default
                        // through LocalizedEnum.GetName. CostCentreMode is not set in this
                        // factory, and its field description gives no Default either.
                        m.Grouping = PayrollAccountCodeGrouping.EachTransaction;
                        m.GroupingSpecified = true;
                        // Period is picked over the balance choice that the Period field's label
                        // also offers.
                        m.Period = PayrollAccountCodePeriod.Period;
                        m.PeriodSpecified = true;
                        m.RoundOffRule = PayrollAccountCodeRoundOffRule.NearestQuarter;
                        m.RoundOffRuleSpecified = true;
                        // Hours is the unit a new record is measured in until the user picks
                        // another value from the Unit field.
                        m.Unit = PayrollAccountCodeUnit.Hours;
                        m.UnitSpecified = true;

                        // Returns the same object it received, now filled in; no new instance is
                        // created.
                        return m;
                    },

                FieldGroupList = new List<SimpleClientEditorFieldGroup>()
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // This is the only group in FieldGroupList, so it holds every field of the
                        // editor. Collapsed is false, so the group is not folded away.
                        GroupName = "Kataloger och filer",
                        GroupNameTextId = "Text_Editor_AccountCode_GroupName",
                        ToolTip = "Parametrarna anges var de producerade filerna lagras någonstans.",
                        ToolTipTextId = "Text_Editor_AccountCode_GroupName_ToolTip",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>()
                        {
                            new SimpleClientEditorFieldDescription()
                            {
                                // Every field repeats the PayrollAccountCode resource type name.
                                // This Id field is marked as the identity and hidden, so it
                                // identifies the record without appearing as an input. The enum
                                // fields take their Values and ValueIdentifiers from LocalizedEnum
                                // for their own enum type. Account.Id is a TSRef whose predicate
                                // relates Account.Id to Id, so an account is chosen by its id. Its
                                // Uri names the editor where accounts are edited. CostCentreMode,
                                // unlike the other enum fields, sets no text ids.
                                ResourceTypeName="LanvoTo.WebTime.Bocif.PayrollAccountCode",
                                FieldName = "Id",
                                TSValueTypeName="PRITANEX.Shared.Items.TSIdent",
                                ValueDescription=new PRITANEX.Shared.Items.IdentValueDescription()
                                    {
                                        IsIdentity=true,
                                        Hidden=true
                                    }
                            },

                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName="LanvoTo.WebTime.Bocif.PayrollAccountCode",
                                FieldName = "IsActive",
                                FieldName_IsSpecified="IsActiveSpecified",
                                TSValueTypeName="PRITANEX.Shared.Items.TSBool",
                                ValueDescription =new PRITANEX.Shared.Items.BoolValueDescription()
                                    {
                                        ToolTip="Anger om den här översättningen används vid löneexporten.",
                                        ToolTipTextId = "Text_Editor_AccountCode_IsActive_ToolTip",
                                        Label = "Aktiv",
                                        LabelTextId = "Text_Editor_AccountCode_IsActive",
                                        Default = new PRITANEX.Shared.Items.TSBool(false)
                                    }
                            }, 

                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName="LanvoTo.WebTime.Bocif.PayrollAccountCode",
                                FieldName = "Code",
                                TSValueTypeName="PRITANEX.Shared.Items.TSString",
                                ValueDescription=new PRITANEX.Shared.Items.StringValueDescription()
                                {
                                    ToolTip="Ange koden i det externa systemet för det här kontot.",
                                    ToolTipTextId = "Text_Editor_AccountCode_Code_ToolTip",
                                    Label = "Löneart",
                                    LabelTextId = "Text_Editor_AccountCode_Code",
                                    Hidden = false,
                                    Nullable = false,
                                    DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"),
                                    MinLen=0,
                                    MaxLen=50
                                }

                            }, 

                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName="LanvoTo.WebTime.Bocif.PayrollAccountCode",
                                FieldName = "Description",
                                TSValueTypeName="PRITANEX.Shared.Items.TSString",
                                ValueDescription=new PRITANEX.Shared.Items.StringValueDescription()
                                {
                                    ToolTip="Det här fältet finns som ett stöd för minnet, det används EJ av löneöverföringen.",
                                    ToolTipTextId = "Text_Editor_AccountCode_Description_ToolTip",
                                    Label="Beskrivning",
                                    LabelTextId = "Text_Editor_AccountCode_Description",
                                    Hidden = false,
                                    Nullable = true,
                                    DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"),
                                    MinLen=0,
                                    MaxLen=500
                                }
                            },

                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName="LanvoTo.WebTime.Bocif.PayrollAccountCode",
                                FieldName = "Account.Id",
                                TSValueTypeName="PRITANEX.Shared.Items.TSRef",

                                // endast TSValueTypeName räcker ej, man behöver ange meta-data

                                ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription()
                                {
                                    Label = "Konto",
                                    LabelTextId = "Text_Editor_AccountCode_Account",
                                    One2Many=false,

                                    // pekarens predicate används välja konto utifrån kontots id.

                                    Predicate = new PredicateCollection(new Relation("Account.Id", "Id")),

                                    ToolTip = "Konto",
                                    ToolTipTextId = "Text_Editor_AccountCode_Account_ToolTip",

                                    // den editor där ett konto kan editeras fram

                                    Uri = "LanvoTo.zalnebex.se/RubberBand/AccountRegister"
                                }

                            },

                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName="LanvoTo.WebTime.Bocif.PayrollAccountCode",
                                FieldName = "Unit",
                                FieldName_IsSpecified = "UnitSpecified",
                                TSValueTypeName="PRITANEX.Shared.Items.TSEnum",
                                ValueDescription = new PRITANEX.Shared.Items.EnumValueDescription()
                                {
                                    ToolTip = "toolTip",
                                    ToolTipTextId = "Text_Editor_AccountCode_Unit_ToolTip",
                                    Label = "Enhet",
                                    LabelTextId = "Text_Editor_AccountCode_Unit",
                                    Hidden = false,
                                    Nullable = false,
                                    Default =
                                        LocalizedEnum.GetName(PayrollAccountCodeUnit.Hours),
                                    Values =
                                        new List<string>(
                                            LocalizedEnum.GetNames(typeof (PayrollAccountCodeUnit))),
                                    ValueIdentifiers =
                                        new List<string>(
                                            LocalizedEnum.GetIdentifiers(typeof (PayrollAccountCodeUnit)))
                                }

                            },

                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName="LanvoTo.WebTime.Bocif.PayrollAccountCode",
                                FieldName = "RoundOffRule",
                                FieldName_IsSpecified = "RoundOffRuleSpecified",
                                TSValueTypeName="PRITANEX.Shared.Items.TSEnum",
                                ValueDescription = new PRITANEX.Shared.Items.EnumValueDescription()
                                {
                                    ToolTip = "toolTip",
                                    ToolTipTextId = "Text_Editor_AccountCode_RoundOffRule_ToolTip",
                                    Label = "Avrundning",
                                    LabelTextId = "Text_Editor_AccountCode_RoundOffRule",
                                    Hidden = false,
                                    Nullable = false,
                                    Default =
                                        LocalizedEnum.GetName(
                                            PayrollAccountCodeRoundOffRule.NearestQuarter),
                                    Values =
                                        new List<string>(
                                            LocalizedEnum.GetNames(
                                                typeof (PayrollAccountCodeRoundOffRule))),
                                    ValueIdentifiers =
                                        new List<string>(
                                            LocalizedEnum.GetIdentifiers(
                                                typeof (PayrollAccountCodeRoundOffRule)))
                                }
                            },

                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName="LanvoTo.WebTime.Bocif.PayrollAccountCode",
                                FieldName = "Grouping",
                                FieldName_IsSpecified = "GroupingSpecified",
                                TSValueTypeName="PRITANEX.Shared.Items.TSEnum",
                                ValueDescription = new PRITANEX.Shared.Items.EnumValueDescription()
                                {
                                    ToolTip = "",
                                    ToolTipTextId = "Text_Editor_AccountCode_Grouping_ToolTip",
                                    Label = "Gruppera",
                                    LabelTextId = "Text_Editor_AccountCode_Grouping",
                                    Hidden = false,
                                    Nullable = false,
                                    Default =
                                        LocalizedEnum.GetName(PayrollAccountCodeGrouping.EachTransaction),
                                    Values =
                                        new List<string>(
                                            LocalizedEnum.GetNames(typeof (PayrollAccountCodeGrouping))),
                                    ValueIdentifiers =
                                        new List<string>(
                                            LocalizedEnum.GetIdentifiers(typeof (PayrollAccountCodeGrouping)))
                                }
                            },

                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName="LanvoTo.WebTime.Bocif.PayrollAccountCode",
                                FieldName = "Period",
                                FieldName_IsSpecified = "PeriodSpecified",
                                TSValueTypeName="PRITANEX.Shared.Items.TSEnum",
                                ValueDescription = new PRITANEX.Shared.Items.EnumValueDescription()
                                {
                                    ToolTip = "",
                                    ToolTipTextId = "Text_Editor_AccountCode_Period_ToolTip",
                                    Label = "(Period-) eller Saldo",
                                    LabelTextId = "Text_Editor_AccountCode_Period",
                                    Hidden = false,
                                    Nullable = false,
                                    Default =
                                        LocalizedEnum.GetName(
                                            PayrollAccountCodePeriod.Period),
                                    Values =
                                        new List<string>(
                                            LocalizedEnum.GetNames(
                                                typeof (PayrollAccountCodePeriod))),
                                    ValueIdentifiers =
                                        new List<string>(
                                            LocalizedEnum.GetIdentifiers(
                                                typeof (PayrollAccountCodePeriod)))
                                }
                            },




                            new SimpleClientEditorFieldDescription() 
                            {
                                ResourceTypeName="LanvoTo.WebTime.Bocif.PayrollAccountCode",
                                FieldName = "CostCentreMode",
                                FieldName_IsSpecified = "CostCentreModeSpecified",
                                TSValueTypeName="PRITANEX.Shared.Items.TSEnum",
                                ValueDescription = new PRITANEX.Shared.Items.EnumValueDescription() 
                                { 
                                    ToolTip = "",   
                                    Label = "Användning av kostnadsställekod",
                                    Hidden = false,
                                    Nullable = false,
                                    Values=new List<string>(LocalizedEnum.GetNames(typeof(PayrollAccountCodeCostCentreCodeMode))),
                                    ValueIdentifiers=new List<string>(LocalizedEnum.GetIdentifiers(typeof(PayrollAccountCodeCostCentreCodeMode)))
                                }

                            }
                        }
                    }
                },

                ActionList = new List<ActionDescription>
                    {
                        new ActionDescription()
                            {
                                // Four actions follow: Save, New, Delete and Reload, each with
                                // ActOnPreloaded set to true. Only the New action carries
                                // ConstructionRelations.
                                Label = "Spara löneart",
                                LabelTextId = "Text_Editor_AccountCode_Save",
                                ActOnPreloaded = true,
                                Group = ActionDescription.ActionGroup.Save,

                            },

                        new ActionDescription()
                            {
                                Label = "Ny löneart",
                                LabelTextId = "Text_Editor_AccountCode_New",
                                ActOnPreloaded=true,
                                Group=ActionDescription.ActionGroup.New,
                                ConstructionRelations = new List<ConstructionRelation>() 
                                {
                                    new ConstructionRelation() 
                                    {
                                        // The New action's construction relation points back at
                                        // the same uri that was passed to Create, and its
                                        // ListRelations list is empty.
                                        Uri=uri,
                                        ListRelations = new List<Relation>()
                                    }
                                }
                            },
                        new ActionDescription()
                            {
                                Label = "Ta bort",
                                LabelTextId = "Text_Editor_AccountCode_Delete",
                                ActOnPreloaded=true,
                                Group=ActionDescription.ActionGroup.Delete
                            },
                        new ActionDescription()
                            {
                                Label = "Ångra",
                                LabelTextId = "Text_Editor_AccountCode_Reload",
                                ActOnPreloaded=true,
                                Group = ActionDescription.ActionGroup.Reload
                            }
                    }
            }.CreateItemDescription();
        }
    }
}
