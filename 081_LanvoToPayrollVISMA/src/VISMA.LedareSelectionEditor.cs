/*
 * Builds the client-editor description for a payroll selection record and returns it to the
 * caller. Create registers two extra types and fills a SimpleClientEditor with captions, one field
 * group, a default-value factory, a child editor for organizational units and two actions, then
 * returns the result of CreateItemDescription. UpgradeUserSelection is handed to the editor as its
 * TryUpgradeDeserialize callback. That callback first tries the editor's normal deserialization,
 * then falls back to reading a PayrollBaseOptions and wrapping it in a VISMAPayrollOptions. The
 * organizational-unit list editor passed to Create is used by both the field list and the detailed
 * child editors, so it has to be built first.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll.Base;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Items;
using System.Text.RegularExpressions;

namespace LanvoTo.Payroll.VISMA
{
    /// <summary>
    /// VISMAPayrollSelectionEditor is a class where the user selection of the Payroll VISMA export
    /// can be made.
    /// </summary>
    public class VISMAPayrollSelectionEditor
    {
        /// <summary>
        /// Initializes a new instance of the VISMAPayrollSelectionEditor class.
        /// </summary>
        public VISMAPayrollSelectionEditor()
        {
        }
        /// <summary>
        /// Tries two ways to turn the serialized string into an object and returns null when both
        /// fail, so callers never see an exception from here. The method is bound as a method group
        /// in Create, so it runs on the same VISMAPayrollSelectionEditor instance that built the
        /// editor.
        /// </summary>
        private object UpgradeUserSelection(SimpleClientEditor editor, string s)
        {
            object o;
            try
            {
                // First attempt: the editor's own Deserialize. Whatever it returns, null included,
                // is passed back unchanged, and the fallback runs only if this call throws.
                o = editor.Deserialize(s);
                return o;
            }
            catch (Exception)
            {
                // Fallback for input that Deserialize rejects: the string is read as the base
                // options type and copied into the VISMA options type.
                try
                {
                    // The "as" cast yields null when the result is not a PayrollBaseOptions. The
                    // property reads just below then throw a NullReferenceException, which the
                    // inner catch absorbs, so that case also ends in a null return.
                    PayrollBaseOptions po = editor.DeSerialize<PayrollBaseOptions>(s) as PayrollBaseOptions;
                    // Config and InstanceName are copied as they are. The old UserSelection is
                    // wrapped by the three-argument VISMAPayrollSelection constructor, with empty
                    // strings as its first two arguments.
                    return new VISMAPayrollOptions()
                    {
                        Config = po.Config,
                        InstanceName = po.InstanceName,
                        UserSelection = new VISMAPayrollSelection("", "", po.UserSelection)
                    };
                }
                catch (Exception)
                {
                }
            }
            // Reached only when both attempts threw. Every exception type is swallowed here, so
            // the caller cannot tell which step failed.
            return null;
        }

        /// <summary>
        /// Create user selection editor.
        /// </summary>
        public SimpleClientEditor Create(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
        {
            // Each type is registered in its own call before the editor object is built. Both
            // registrations run on every call to Create.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(VISMAPayrollSelection) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OrganizationalUnitEntry) });

            // The object initializer sets every property before CreateItemDescription runs on the
            // finished editor, and its result is what Create returns. ItemName casts its argument
            // straight to VISMAPayrollSelection, so any other object type throws
            // InvalidCastException. Every ResourceTypeName and FieldName below is a plain string,
            // so renaming a member of VISMAPayrollSelection will not update them.
            var editor = new SimpleClientEditor()
            {
                ComponentUri = uri,
                Caption = "Löneöverföring Urval",
                CaptionTextId = "Text_Editor_VISMASelection_Caption",
                ToolTip = "ToolTip",
                ToolTipTextId = "Text_Editor_VISMASelection_Caption_ToolTip",
                DescriptionName = new StringValueDescription { Key = "NameX" },
                ItemName = (data) => new TSString(((VISMAPayrollSelection)data).Name),
                ServiceDescriptionCustom = new ServiceDescriptionCustom() { CustomAction = customAction },
                TryUpgradeDeserialize = UpgradeUserSelection,
                ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollSelection",
                NewDefaultValues = (data) =>
                    {
                        // The factory only creates a record from nothing. Any non-null input
                        // throws ArgumentException instead of being copied or merged.
                        if (data == null)
                        {
                            DateTime defDate = DateTime.Today;
                            // Moves the date back to the first day of the current month by
                            // subtracting (Day - 1) days. Worked example: on the 17th, AddDays(-17
                            // + 1) = AddDays(-16) lands on the 1st of the same month. On the 1st
                            // it adds zero days.
                            defDate = defDate.AddDays(-defDate.Day + 1);
                            // IntervalEnd becomes the first day of the following month, so the
                            // default range covers exactly one calendar month. OrganizationalUnit
                            // starts with one Identifier built from two nulls, not an empty array.
                            // The three flags start false, and foretag and orgnr start as empty
                            // strings, which matches the empty DefaultValue of those two fields.
                            return new VISMAPayrollSelection()
                            {
                                Name = "<Namn urval>",
                                Description = "<Beskrivning>",
                                IntervalStart = defDate,
                                IntervalEnd = defDate.AddMonths(1),
                                OrganizationalUnit = new OrganizationalUnit()
                                {
                                    Id = new Identifier[] { new Identifier(null, null) },
                                },
                                IfPayrollFlagSet = false,
                                OnlyAttestedData = false,
                                SetPayrollFlag = false,
                                foretag = "",
                                orgnr =  "",
                            };
                        }
                        else
                            throw new ArgumentException();
                    },
                FieldGroupList = new List<SimpleClientEditorFieldGroup>
                {
                    new SimpleClientEditorFieldGroup
                    {
                        // All fields sit in this single group, which is never collapsed. Name and
                        // Description are non-nullable strings of up to 4000 characters. orgnr is
                        // nullable and capped at 11 characters, while foretag is nullable with a
                        // 4000-character cap. IntervalEnd, unlike IntervalStart, is marked
                        // YearMonth and InclusiveDate. Both date fields accept the full DateTime
                        // range.
                        GroupName = "Urval",
                        GroupNameTextId = "Text_Editor_VISMASelection_GroupName",
                        ToolTip = "toolTip",
                        ToolTipTextId = "Text_Editor_VISMASelection_GroupName_ToolTip",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription
                            {
                                // dummyId is the only field flagged IsIdentity, and it is hidden.
                                // Name explicitly sets IsIdentity to false. The
                                // "OrganizationalUnit.Id" field uses a dotted path and a Relation
                                // predicate against the unit list Uri. OnlyAttestedData,
                                // IfPayrollFlagSet and SetPayrollFlag each default to false, the
                                // same as in the NewDefaultValues factory.
                                ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollSelection",
                                FieldName = "dummyId",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription
                                {
                                    Hidden = true,
                                    IsIdentity = true
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollSelection",
                                FieldName = "Name",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription
                                {
                                    IsIdentity = false,
                                    ToolTip = "toolTip",
                                    ToolTipTextId = "Text_Editor_VISMASelection_Name_ToolTip",
                                    Label = "Namn",
                                    LabelTextId = "Text_Editor_VISMASelection_Name",
                                    Hidden = false,
                                    Nullable = false,
                                    DefaultValue = new TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 4000,
                                }
                            },

                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollSelection",
                                FieldName = "Description",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription
                                {
                                    Label = "Fri text; kan användas för att ange när den här parameteruppsättningen skall användas.",
                                    LabelTextId = "Text_Editor_VISMASelection_Description",
                                    ToolTip = "toolTip",
                                    ToolTipTextId = "Text_Editor_VISMASelection_Description_ToolTip",
                                    Hidden = false,
                                    Nullable = false,
                                    DefaultValue = new TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 4000
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollSelection",
                                FieldName = "IntervalStart",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSDate",
                                ValueDescription = new DateValueDescription
                                {
                                    ToolTip = "Parameter IntervallStart anger periodens startdatum.",
                                    ToolTipTextId = "Text_Editor_VISMASelection_IntervalStart_ToolTip",
                                    Label = "Intervallstart",
                                    LabelTextId = "Text_Editor_VISMASelection_IntervalStart",
                                    Hidden = false,
                                    Nullable = false,
                                    MinValue = new TSDate(DateTime.MinValue),
                                    MaxValue = new TSDate(DateTime.MaxValue)
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollSelection",
                                FieldName = "IntervalEnd",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSDate",
                                ValueDescription = new DateValueDescription
                                {
                                    ToolTip = "Parameter Intervallslut anger periodens slutdatum.",
                                    ToolTipTextId = "Text_Editor_VISMASelection_IntervalEnd_ToolTip",
                                    Label = "Intervallslut",
                                    LabelTextId = "Text_Editor_VISMASelection_IntervalEnd",
                                    Hidden = false,
                                    Nullable = false,
                                    DateType = DateType.YearMonth,
                                    InclusiveDate = true,
                                    MinValue = new TSDate(DateTime.MinValue),
                                    MaxValue = new TSDate(DateTime.MaxValue)
                                }
                            },
                              new SimpleClientEditorFieldDescription
                              {
                                  ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollSelection",
                                  FieldName = "orgnr",
                                  TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                  ValueDescription = new StringValueDescription
                                  {
                                      Label = "Organisationsnr",
                                      LabelTextId = "Text_Editor_VISMASelection_OrganizationNumber",
                                      ToolTip = "Det organisationsnr som är angivet i Visma.",
                                      ToolTipTextId = "Text_Editor_VISMASelection_OrganizationNumber_ToolTip",
                                      Hidden = false,
                                      Nullable = true,
                                      DefaultValue = new TSString(""),
                                      MinLen = 0,
                                      MaxLen = 11
                                  }
                              },
                             new SimpleClientEditorFieldDescription
                             {
                                 ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollSelection",
                                 FieldName = "foretag",
                                 TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                 ValueDescription = new StringValueDescription
                                 {
                                     Label = "Företag",
                                     LabelTextId = "Text_Editor_VISMASelection_Company",
                                     ToolTip = "Det företagsnamn som är angivet i Visma.",
                                     ToolTipTextId = "Text_Editor_VISMASelection_Company_ToolTip",
                                     Hidden = false,
                                     Nullable = true,
                                     DefaultValue = new TSString(""),
                                     MinLen = 0,
                                     MaxLen = 4000
                                 }
                             },


                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollSelection",
                                FieldName = "OrganizationalUnit.Id",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription
                                {
                                    Label = "Enhet",
                                    LabelTextId = "Text_Editor_VISMASelection_OrganizationalUnit",
                                    Nullable = true,
                                    Predicate = new PredicateCollection(new Relation("OrganizationalUnit.Id", "Id")),
                                    ToolTip = "Ange 'Ej vald' och välj enhet längre ned.",
                                    ToolTipTextId = "Text_Editor_VISMASelection_OrganizationalUnit_ToolTip",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList"
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollSelection",
                                FieldName = "OnlyAttestedData",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                ValueDescription = new BoolValueDescription
                                {
                                    Label = "Endast attesterat data",
                                    LabelTextId = "Text_Editor_VISMASelection_OnlyAttestedData",
                                    ToolTip = "Inkludera endast de personer som har all data attesterad.",
                                    ToolTipTextId = "Text_Editor_VISMASelection_OnlyAttestedData_ToolTip",
                                    Default = new TSBool(false),
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollSelection",
                                FieldName = "IfPayrollFlagSet",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                ValueDescription = new BoolValueDescription
                                {
                                    Label = "Inkludera redan körda poster.",
                                    LabelTextId = "Text_Editor_VISMASelection_IfPayrollFlagSet",
                                    ToolTip = "Inkludera redan körda poster.",
                                    ToolTipTextId = "Text_Editor_VISMASelection_IfPayrollFlagSet_ToolTip",
                                    Default = new TSBool(false),
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollSelection",
                                FieldName = "SetPayrollFlag",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                ValueDescription = new BoolValueDescription
                                {
                                    Label = "Sätt flaggan som anger att lön är körd.",
                                    LabelTextId = "Text_Editor_VISMASelection_SetPayrollFlag",
                                    ToolTip = "Flaggan kan endast sättas för attesterat data.",
                                    ToolTipTextId = "Text_Editor_VISMASelection_SetPayrollFlag_ToolTip",
                                    Default = new TSBool(false),
                                }
                            },
                            new SimpleClientEditorFieldDescription
                            {
                                ResourceTypeName = "LanvoTo.Payroll.VISMA.VISMAPayrollSelection",
                                FieldName = "OrganizationalUnits",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "OrganizationalUnits",
                                GetChildValues = (data) =>
                                    {
                                        // A fresh list is built on each call, so callers get a
                                        // separate List<object>, not the record's own collection.
                                        List<object> list = new List<object>();
                                        // A null OrganizationalUnits collection gives an empty
                                        // list, not an exception. ReferenceEquals compares the
                                        // reference itself, bypassing any overloaded equality
                                        // operator.
                                        if (!object.ReferenceEquals(((VISMAPayrollSelection)data).OrganizationalUnits, null))
                                        {
                                            // The data argument is cast again here. A
                                            // non-VISMAPayrollSelection argument throws
                                            // InvalidCastException, just as in the null check
                                            // above.
                                            foreach (var p in ((VISMAPayrollSelection)data).OrganizationalUnits)
                                            {
                                                // Units are added in enumeration order, one entry
                                                // per element, duplicates included.
                                                list.Add(p);
                                            }
                                        }
                                        // The list is returned without filtering, so its length
                                        // equals the number of units in the record, or zero when
                                        // none are set.
                                        return list;
                                    },
                                ChildEditor = organizationalUnitListEditor,
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection()
                                },
                            },
                        },
                    },
                },
                ChildEditors = new List<ReferenceValueDescription>
                {
                },
                DetailedChildEditors = new List<ReferenceValueDescription>
                {
                    new ReferenceValueDescription
                    {
                        // This reads ComponentUri from the passed-in list editor, so a null
                        // organizationalUnitListEditor throws NullReferenceException here during
                        // the initializer. Its KeyValueList "OrganizationalUnits" is the same key
                        // that the hidden OrganizationalUnits field uses, which ties this
                        // one-to-many child editor to that field. The predicate collection is
                        // empty.
                        Uri = organizationalUnitListEditor.ComponentUri,
                        KeyValueList = "OrganizationalUnits",
                        One2Many = true,
                        Predicate = new PredicateCollection()
                    }
                },
                ActionList = new List<ActionDescription>
                {
                    new ActionDescription
                    {
                        // Two actions are offered, a run action in the CustomAction group and a
                        // save action in the Save group. Both set ActOnPreloaded. Only the run
                        // action lists a custom predicate, "Id". The customAction passed to Create
                        // is attached through ServiceDescriptionCustom, not on this action.
                        Label = "Körning",
                        LabelTextId = "Text_Editor_VISMASelection_CustomAction_Run",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.CustomAction,
                        CustomPredicates = new List<string>
                        {
                            "Id"
                        }
                    },
                    new ActionDescription
                    {
                        Label = "Spara",
                        LabelTextId = "Text_Editor_VISMASelection_Save",
                        Group = ActionDescription.ActionGroup.Save,
                        ActOnPreloaded = true
                    }
                }
            }.CreateItemDescription();
            // Returns the value produced by CreateItemDescription, not the initializer object
            // itself, so any changes made by that call are what the caller receives.
            return editor;
        }
    }
}
