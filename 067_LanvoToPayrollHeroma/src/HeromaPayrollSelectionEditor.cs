/*
 * Builds the client editor description for a Heroma payroll selection. It sets up the captions,
 * one field group holding the selection's fields and their limits, a one-to-many child editor for
 * organizational units, and run and save actions. Create registers the selection types and plugs
 * in UpgradeUserSelection as the fallback deserializer. It also adds a lambda that makes default
 * values for a new selection, then returns the result of CreateItemDescription.
 * UpgradeUserSelection lets stored text that no longer reads as the current type still load, by
 * reading it as PayrollBaseOptions and wrapping it into HeromaOptions. The caller's
 * organizational-unit list editor serves both as the child editor of the OrganizationalUnits field
 * and as the target of the detailed child editor.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared;
using LanvoTo.Transformations;
using LanvoTo.Payroll.Base;
using PRITANEX.Shared.Items;
using LanvoTo.WebTime.Bocif;
using WT = LanvoTo.WebTime;
using M3Items = PRITANEX.Shared.Items;

namespace LanvoTo.Payroll.Heroma
{
    /// <summary>
    /// Holds no fields, so nothing is shared between calls; each Create call builds a new editor
    /// description from its arguments.
    /// </summary>
    internal class HeromaPayrollSelectionEditor
    {
        /// <summary>
        /// Fallback reader for serialized selection text, handed to the editor as
        /// TryUpgradeDeserialize. It returns the editor's own Deserialize result when that
        /// succeeds, an upgraded HeromaOptions when only the PayrollBaseOptions layout reads, and
        /// null when neither does. Exceptions from both attempts are swallowed, so the caller gets
        /// null rather than an error.
        /// </summary>
        private object UpgradeUserSelection(SimpleClientEditor editor, string s)
        {
            object selection = null;
            try
            {
                // First attempt uses the editor's normal deserializer; any exception sends control
                // into the legacy path below.
                selection = editor.Deserialize(s);
            }
            catch (Exception)
            {
                try 
                {
                    // Second attempt reads the same text as PayrollBaseOptions, which supplies
                    // Config, InstanceName and a UserSelection.
                    var oldSel = editor.DeSerialize<PayrollBaseOptions>(s);

                    // Config and InstanceName are copied across as they are. The HeromaSelection
                    // constructor gets four empty strings ahead of the old UserSelection, so those
                    // four values start empty after an upgrade.
                    selection = new HeromaOptions()
                    {
                        Config = oldSel.Config
                        , InstanceName = oldSel.InstanceName
                        , UserSelection = new HeromaSelection("", "", "", "", oldSel.UserSelection)
                    };
                }
                catch (Exception)
                {
                }
            }

            // Still null here only when both readers threw.
            return selection;
        }
        /// <summary>
        /// uri becomes the editor's ComponentUri and customAction is attached through
        /// ServiceDescriptionCustom. organizationalUnitListEditor is dereferenced further down for
        /// its ComponentUri, so a null argument fails with NullReferenceException.
        /// </summary>
        public SimpleClientEditor Create(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
        {
            // Runs on every Create call, before any description below names HeromaSelection by its
            // type name; OrganizationalUnitEntry is registered the same way, one type per call.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(HeromaSelection) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(LanvoTo.Payroll.OrganizationalUnitEntry) });

            // ItemName casts its argument to HeromaSelection and shows its Name, so it only works
            // for that type. The ResourceTypeName set here is the same string repeated on every
            // field description below.
            SimpleClientEditor simpleClientEditor = new SimpleClientEditor()
            {
                ComponentUri = uri
                ,
                Caption = "Löneöverföring Urval"
                    ,
                CaptionTextId = "Text_Editor_Selection_Caption"
                    ,
                ToolTip = "ToolTip"
                    ,
                ToolTipTextId = "Text_Editor_Selection_Caption_ToolTip"
                    ,
                DescriptionName = new M3Items.StringValueDescription() { Key = "NameX" },
                ItemName = new ToItemName((r) => {return new TSString(((HeromaSelection)r).Name); }),
                ServiceDescriptionCustom = new ServiceDescriptionCustom() {CustomAction = customAction},
                TryUpgradeDeserialize = new TryUpgradeDeserialize(UpgradeUserSelection),
                ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                NewDefaultValues = new NewDefaultValues((r) => 
                {
                    // Defaults are produced only for a null argument; any non-null argument raises
                    // ArgumentException.
                    if(r == null)
                    {
                        var t = DateTime.Today;
                        // Steps back to the first day of the current month: on day 17,
                        // AddDays(-16) lands on day 1, and on day 1 AddDays(0) leaves the date
                        // unchanged.
                        t = t.AddDays(-t.Day + 1);

                        // The new selection spans one calendar month, with IntervalEnd equal to
                        // IntervalStart plus one month, the first day of the next month; the
                        // AddMonths(0) and AddDays(0) calls leave it unchanged. The four code
                        // strings start empty, all three flags start false, and OrganizationalUnit
                        // holds one Identifier built from two nulls.
                        return new HeromaSelection() {
                        Name = "<Namn urval>"
                            , Description = "<Beskrivning>"
                            , IntervalStart = t
                            , IntervalEnd = t.AddMonths(1).AddMonths(0).AddDays(0)
                            , IdNumber = ""
                            , Company = ""
                            , Corporation = ""
                            , Omgnr = ""
                            , OrganizationalUnit = new WT.Bocif.OrganizationalUnit() { Id = new WT.Bocif.Identifier[] { new WT.Bocif.Identifier(null, null) } }
                            , IfPayrollFlagSet = false
                            , OnlyAttestedData = false
                            , SetPayrollFlag = false
                    };
                    }
                    else
                        throw new ArgumentException();
                })
            };

            // A single field group. Every field's ResourceTypeName ties it to HeromaSelection,
            // FieldName names the member it describes, and TSValueTypeName gives the matching
            // value type for its ValueDescription.
            simpleClientEditor.FieldGroupList = 
            new List<SimpleClientEditorFieldGroup>()
            {
            new SimpleClientEditorFieldGroup()
                {
                // Limits declared by the descriptions in this group: Name and Description allow 0
                // to 4000 characters. IdNumber, Company and Corporation take exactly 4 characters
                // and Omgnr exactly 2. Both dates range over the full DateTime span, with
                // IntervalEnd marked date-only and inclusive. The OrganizationalUnit.Id reference
                // is nullable and the three flags default to false.
                GroupName = "Urval"
                    ,
                GroupNameTextId = "Text_Editor_Selection_GroupName"               
                    , 
                ToolTip = "toolTip"
                    , 
                ToolTipTextId = "Text_Editor_Selection_GroupName_ToolTip"
                    , 
                Collapsed = false
                    , 
                FieldList = 
                new List<SimpleClientEditorFieldDescription>() 
                    {
                                     new SimpleClientEditorFieldDescription()
			         {
                         // The only field with IsIdentity set to true, and it is hidden from the
                         // user.
                         ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                         FieldName = "dummyId",
                         TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                         ValueDescription = new PRITANEX.Shared.Items.Int32ValueDescription()
			{
                Hidden = true,
                IsIdentity = true
            }
			         },
				new SimpleClientEditorFieldDescription()
			         {
                         ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                         FieldName = "Name",
                         TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                         ValueDescription = new PRITANEX.Shared.Items.StringValueDescription()
			{
                IsIdentity = false,
                ToolTip = "",
                ToolTipTextId = "Text_Editor_Selection_Name_ToolTip",
                Label = "Namn",
                LabelTextId = "Text_Editor_Selection_Name",
                Hidden = false,
                Nullable = false,
                DefaultValue = new TSString("defaultValue"),
                MinLen = 0,
                MaxLen = 4000
            }
			         },
				new SimpleClientEditorFieldDescription()
			         {
                         ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                         FieldName = "Description",
                         TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                         ValueDescription = new PRITANEX.Shared.Items.StringValueDescription()
			{
                Label = "Beskrivning",
                LabelTextId = "Text_Editor_Selection_Description",
                ToolTip = "",
                ToolTipTextId = "Text_Editor_Selection_Description_ToolTip",
                Hidden = false,
                Nullable = false,
                DefaultValue = new TSString("defaultValue"),
                MinLen = 0,
                MaxLen = 4000
            }
			         },
				new SimpleClientEditorFieldDescription()
			         {
                         ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                         FieldName = "IntervalStart",
                         TSValueTypeName = "PRITANEX.Shared.Items.TSDate",
                         ValueDescription = new PRITANEX.Shared.Items.DateValueDescription()
			{
                ToolTip = "Parameter IntervallStart anger periodens startdatum.",
                ToolTipTextId = "Text_Editor_Selection_IntervalStart_ToolTip",
                Label = "Intervallstart",
                LabelTextId = "Text_Editor_Selection_IntervalStart",
                Hidden = false,
                Nullable = false,
                MinValue = new TSDate(DateTime.MinValue),
                MaxValue = new TSDate(DateTime.MaxValue)
            }
			         },
				new SimpleClientEditorFieldDescription()
			         {
                         ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                         FieldName = "IntervalEnd",
                         TSValueTypeName = "PRITANEX.Shared.Items.TSDate",
                         ValueDescription = new PRITANEX.Shared.Items.DateValueDescription()
			{
                ToolTip = "Parameter Intervallslut anger periodens slutdatum.",
                ToolTipTextId = "Text_Editor_Selection_IntervalEnd_ToolTip",
                Label = "Intervallslut",
                LabelTextId = "Text_Editor_Selection_IntervalEnd",
                Hidden = false,
                Nullable = false,
                DateType = PRITANEX.Shared.Items.DateType.OnlyDate,
                InclusiveDate = true,
                MinValue = new TSDate(DateTime.MinValue),
                MaxValue = new TSDate(DateTime.MaxValue)
            }
			         },
				new SimpleClientEditorFieldDescription()
			         {
                         ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                         FieldName = "IdNumber",
                         TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                         ValueDescription = new PRITANEX.Shared.Items.StringValueDescription()
			{
                Label = "Id nummer",
                LabelTextId = "Text_Editor_Selection_IdNumber",
                ToolTip = "",
                ToolTipTextId = "Text_Editor_Selection_IdNumber_ToolTip",
                Hidden = false,
                Nullable = false,
                DefaultValue = new TSString("defaultValue"),
                MinLen = 4,
                MaxLen = 4
            }
			         },
				new SimpleClientEditorFieldDescription()
			         {
                         ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                         FieldName = "Company",
                         TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                         ValueDescription = new PRITANEX.Shared.Items.StringValueDescription()
			{
                Label = "Företag",
                LabelTextId = "Text_Editor_Selection_Company",
                ToolTip = "",
                ToolTipTextId = "Text_Editor_Selection_Company_ToolTip",
                Hidden = false,
                Nullable = false,
                DefaultValue = new TSString("defaultValue"),
                MinLen = 4,
                MaxLen = 4
            }
			         },
				new SimpleClientEditorFieldDescription()
			         {
                         ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                         FieldName = "Corporation",
                         TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                         ValueDescription = new PRITANEX.Shared.Items.StringValueDescription()
			{
                Label = "Bolag",
                LabelTextId = "Text_Editor_Selection_Corporation",
                ToolTip = "",
                ToolTipTextId = "Text_Editor_Selection_Corporation_ToolTip",
                Hidden = false,
                Nullable = false,
                DefaultValue = new TSString("defaultValue"),
                MinLen = 4,
                MaxLen = 4
            }
			         },
				new SimpleClientEditorFieldDescription()
			         {
                         ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                         FieldName = "Omgnr",
                         TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                         ValueDescription = new PRITANEX.Shared.Items.StringValueDescription()
			{
                Label = "De två sista siffror i omgångsnummer ÅÅMMXX.",
                LabelTextId = "Text_Editor_Selection_Omgnr",
                ToolTip = "Ange de två sista siffror i omgångsnummer ex. 01",
                ToolTipTextId = "Text_Editor_Selection_Omgnr_ToolTip",
                Hidden = false,
                Nullable = false,
                DefaultValue = new TSString("defaultValue"),
                MinLen = 2,
                MaxLen = 2
            }
			         },
				new SimpleClientEditorFieldDescription()
			         {
                         ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                         FieldName = "OrganizationalUnit.Id",
                         TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                         ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription()
			{
                Label = "Enhet",
                LabelTextId = "Text_Editor_Selection_OrganizationalUnit",
                Nullable = true,
                Predicate = new PredicateCollection(new Relation[] { new Relation("OrganizationalUnit.Id", "Id") }) ,
                ToolTip = "Ange 'Ej vald' och välj enhet längre ned.",
                ToolTipTextId = "Text_Editor_Selection_OrganizationalUnit_ToolTip",
                Uri = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList"
            }
			         },
				new SimpleClientEditorFieldDescription()
			         {
                         ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                         FieldName = "OnlyAttestedData",
                         TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                         ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription()
			{
                Label = "Endast attesterat data",
                LabelTextId = "Text_Editor_Selection_OnlyAttestedData",
                ToolTip = "Inkludera endast de personer som har all data attesterad.",
                ToolTipTextId = "Text_Editor_Selection_OnlyAttestedData_ToolTip",
                Default = new TSBool(false)
            }
			         },
				new SimpleClientEditorFieldDescription()
			         {
                         ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                         FieldName = "IfPayrollFlagSet",
                         TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                         ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription()
			{
                Label = "Inkludera redan körda poster.",
                LabelTextId = "Text_Editor_Selection_IfPayrollFlagSet",
                ToolTip = "Inkludera redan körda poster.",
                ToolTipTextId = "Text_Editor_Selection_IfPayrollFlagSet_ToolTip",
                Default = new TSBool(false)
            }
			         },
				new SimpleClientEditorFieldDescription()
			         {
                         ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection",
                         FieldName = "SetPayrollFlag",
                         TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                         ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription()
			{
                Label = "Sätt flaggan som anger att lön är körd.",
                LabelTextId = "Text_Editor_Selection_SetPayrollFlag",
                ToolTip = "Flaggan kan endast sättas för attesterat data",
                ToolTipTextId = "Text_Editor_Selection_SetPayrollFlag_ToolTip",
                Default = new TSBool(false)
            }
			         },
				 new SimpleClientEditorFieldDescription()
			         {
			             ResourceTypeName = "LanvoTo.Payroll.Heroma.HeromaSelection"
                         , FieldName = "OrganizationalUnits"
                         , TSValueTypeName = "PRITANEX.Shared.Items.TSItemList"                        
			             , KeyValueList = "OrganizationalUnits"
                         , GetChildValues = new GetChildValues((r) =>
                        {
                            // Supplies the child rows for the OrganizationalUnits list: a new list
                            // with the selection's units in their enumeration order, or an empty
                            // list when the selection has none, so the child editor never receives
                            // null.
                            var l = new List<object>();

                            // ReferenceEquals compares against null directly, bypassing any
                            // overloaded equality operator on the collection's type.
                            if(!object.ReferenceEquals(((HeromaSelection)r).OrganizationalUnits, null))
                            {
                                foreach (var o in ((HeromaSelection)r).OrganizationalUnits)
                                {
                                    // Elements are added as the same objects the selection holds,
                                    // so the returned list shares them with the selection.
                                    l.Add(o);
                                }
                            }                            
                            // A new list is built on each call, so changing it does not change
                            // which items the selection's collection holds.
                            return l;
                        })
                        ,
                        ChildEditor = organizationalUnitListEditor
                         , ValueDescription = new ReferenceValueDescription()
                            {
                                Hidden = true
                                ,
                                Predicate = new PRITANEX.Shared.Items.PredicateCollection(new Relation[] {
                                })
                            }
                     }
            }                
                }
            }                        
            // Ends the assignment of FieldList, whose only group is the one above.
            ;
            // No plain child editors; the organizational units are reached only through
            // DetailedChildEditors.
            simpleClientEditor.ChildEditors = new List<ReferenceValueDescription>() ;
            // One detailed child editor, marked One2Many, for the selection's list of
            // organizational units.
            simpleClientEditor.DetailedChildEditors = new List<ReferenceValueDescription>() 
                {
                    new ReferenceValueDescription()
                    {
                    // Points at the caller's organizational-unit editor and uses the same
                    // KeyValueList as the OrganizationalUnits field, so both describe the same
                    // list; the empty PredicateCollection adds no relation between parent and
                    // child.
                    Uri = organizationalUnitListEditor.ComponentUri
                    , KeyValueList = "OrganizationalUnits"
                    , One2Many = true
                    , Predicate = new PRITANEX.Shared.Items.PredicateCollection(new Relation[] {
                        })
                    }
                };   
            // Two actions, both acting on the preloaded item: a run action in the CustomAction
            // group and a save action in the Save group.
            simpleClientEditor.ActionList = new List<ActionDescription>()
            {
                new ActionDescription()
                    {
                    // The run action passes Id as its only custom predicate.
                    Label = "Körning"
                    , LabelTextId = "Text_Editor_Selection_CustomAction_Run"
                    , ActOnPreloaded = true
                    , Group = ActionDescription.ActionGroup.CustomAction
                    , CustomPredicates = new List<string>() { "Id" }
                    },
			    new ActionDescription()
                    {
                    Label = "Spara"
                    , LabelTextId = "Text_Editor_Selection_Save"
                    , Group = ActionDescription.ActionGroup.Save
                    , ActOnPreloaded = true
                    }
            };

            // Returns what CreateItemDescription yields for the built editor, not the local
            // simpleClientEditor itself.
            return simpleClientEditor.CreateItemDescription();
        }
    }
}
