/*
 * Builds the description of the editor for a payroll selection: a named set of run parameters with
 * a date interval, a unit reference, three flags and a list of organizational unit entries. Create
 * registers the item types, then fills one SimpleClientEditor. Its OrganizationalUnits field and
 * its single detailed child editor both point at a unit list editor passed in by the caller. A
 * factory supplies a fresh selection covering the current calendar month, and GetChildValues turns
 * the selection's unit list into child rows. The actions are a custom run, next to the supplied
 * CustomAction, and Save.
 */
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;


namespace LanvoTo.Payroll.Base
{
    /// <summary>
    /// Unlike the unit list editor's static factory, Create here is an instance method. It still
    /// reads no fields, and each call builds a new description.
    /// </summary>
    public class PayrollBaseSelectionEditor
    {

        /// <summary>
        /// customAction is attached through ServiceDescriptionCustom. organizationalUnitListEditor
        /// becomes the ChildEditor of the OrganizationalUnits field, and its ComponentUri is read
        /// for the detailed child editor, so passing null throws NullReferenceException while the
        /// description is being built.
        /// </summary>
        public SimpleClientEditor Create(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
        {
            // Registers the same two item types, in the same order, as
            // PayrollBaseOrganizationalUnitListEditor.Create, before any description refers to
            // them.
            LanvoTo.Items.Rubberband.RegistrateExtraTypes.Registrate(new Type[] { typeof(PayrollBaseSelection) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OrganizationalUnitEntry) });
 
            // ItemName casts the record to PayrollBaseSelection and shows its Name, so it expects
            // only that type. The ResourceTypeName here includes the Base namespace, while the
            // entry list editor uses a name without it. Each field below repeats the
            // ResourceTypeName of its own editor.
            return
                (new SimpleClientEditor()
                {
                    //Mandatory properties
                    ComponentUri = uri,
                    Caption = "Löneöverföring Urval",
                    CaptionTextId = "Text_Editor_Selection_Caption",
                    ToolTip = "ToolTip",
                    ToolTipTextId = "Text_Editor_Selection_Caption_ToolTip",
                    DescriptionName = new StringValueDescription() { Key = "NameX" },
                    ItemName = r => new TSString(((PayrollBaseSelection)r).Name),
                    ServiceDescriptionCustom = new ServiceDescriptionCustom()
                    {
                        CustomAction = customAction,
                    },

                    ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseSelection",
                    NewDefaultValues = r =>
                        {
                            // New values are built only when the argument is null. Any non-null
                            // argument falls through to the ArgumentException below, so this
                            // factory cannot derive a selection from an existing one.
                            if (object.ReferenceEquals(r, null))
                            {
                                // Today gives midnight of the current local date, so both interval
                                // ends fall at 00:00.
                                System.DateTime tempMonthdate = System.DateTime.Today;
                                // Subtracting Day - 1 days moves to the first of the month. On the
                                // 17th, Day * -1 + 1 is -16, and 17 - 16 gives the 1st.
                                // IntervalEnd then adds one month, so the default interval runs
                                // from the 1st of this month to the 1st of the next.
                                tempMonthdate = tempMonthdate.AddDays(tempMonthdate.Day * -1 + 1);
                               // The unit starts as an OrganizationalUnit holding one Identifier
                               // built from two nulls, not as a null reference.
                               // OrganizationalUnits is not assigned here, and GetChildValues
                               // below copes with a null list. The three flags start false,
                               // matching the Default of their fields. Name and Description get
                               // placeholder texts that differ from the DefaultValue strings
                               // declared on those fields.
                               return new PayrollBaseSelection()
                                {
                                    Name = "<Namn urval>",
                                    Description = "<Beskrivning>",
                                    IntervalStart = tempMonthdate,
                                    IntervalEnd = tempMonthdate.AddMonths(1),
                                    OrganizationalUnit = new LanvoTo.WebTime.Bocif.OrganizationalUnit() { Id = new LanvoTo.WebTime.Bocif.Identifier[] { new LanvoTo.WebTime.Bocif.Identifier(null, null), } },
                                    IfPayrollFlagSet = false,
                                    OnlyAttestedData = false,
                                    SetPayrollFlag = false
                                };
                            }
                            throw new ArgumentException();

                        },
                    FieldGroupList = new List<SimpleClientEditorFieldGroup>() 
                    {
                            new SimpleClientEditorFieldGroup()
                            {
                                // All fields sit in one expanded group, in this order: hidden
                                // identity, Name, Description, IntervalStart, IntervalEnd, the
                                // single unit reference, three flags and the hidden unit list.
                                // Name and Description are not nullable but have MinLen 0, so an
                                // empty string passes their length rule while null does not, and
                                // each allows up to 4000 characters. Both date fields accept the
                                // whole DateTime range, so nothing in this description keeps
                                // IntervalStart before IntervalEnd. Only IntervalEnd is set to
                                // DateAndTime and InclusiveDate.
                                GroupName = "Urval",
                                GroupNameTextId = "Text_Editor_Selection_GroupName",
                                ToolTip = "toolTip",
                                ToolTipTextId="Text_Editor_Selection_GroupName_ToolTip",
                                Collapsed=false,
                                FieldList = new List<SimpleClientEditorFieldDescription>()
                                {
                                    new SimpleClientEditorFieldDescription()
                                    {
                                        // The identity of a selection is declared on this hidden
                                        // Int32 field rather than on Name, which is marked
                                        // IsIdentity false. The single unit reference further down
                                        // is Nullable and not an identity, unlike the unit field
                                        // of the entry list editor, though it uses the same
                                        // Relation and Uri.
                                        ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseSelection",
                                        FieldName = "dummyId", 
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                        ValueDescription = new Int32ValueDescription()
                                        {
                                            Hidden = true, IsIdentity = true,
                                         }
                                    },


                                    new SimpleClientEditorFieldDescription()
                                    {
                                        ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseSelection",
                                        FieldName = "Name",
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                        ValueDescription = new StringValueDescription()
                                        {
                                            IsIdentity = false,
                                            ToolTip = "",
                                            ToolTipTextId="Text_Editor_Selection_Name_ToolTip",
                                            Label="Namn",
                                            LabelTextId = "Text_Editor_Selection_Name",
                                            Hidden = false, Nullable = false,
                                            DefaultValue = new TSString("defaultValue"),
                                            MinLen=0, MaxLen=4000,
                                        }
                                    },

                                    new SimpleClientEditorFieldDescription()
                                    {
                                        ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseSelection",
                                        FieldName = "Description",
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                        ValueDescription = new StringValueDescription()
                                        {
                                            Label = "Fri text; kan användas för att ange när den här parameteruppsättningen skall användas.",
                                            LabelTextId = "Text_Editor_Selection_Description",
                                            ToolTip = "",
                                            ToolTipTextId="Text_Editor_Selection_Description_ToolTip",
                                            Hidden = false, Nullable = false,
                                            DefaultValue = new TSString("defaultValue"),
                                            MinLen=0, MaxLen=4000,
                                        }
                                    },


                                    new SimpleClientEditorFieldDescription()
                                    {
                                        ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseSelection",
                                        FieldName = "IntervalStart",
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSDate",
                                        ValueDescription = new DateValueDescription()
                                        {
                                            ToolTip = "Parameter IntervallStart anger periodens startdatum.",
                                            ToolTipTextId="Text_Editor_Selection_IntervalStart_ToolTip",
                                            Label = "Intervallstart",
                                            LabelTextId = "Text_Editor_Selection_IntervalStart",
                                            Hidden = false, Nullable = false,
                                            MinValue =  new TSDate( DateTime.MinValue ),
                                            MaxValue=   new TSDate( DateTime.MaxValue), 
                                        }
                                    },


                                    new SimpleClientEditorFieldDescription()
                                    {
                                        ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseSelection",
                                        FieldName = "IntervalEnd",
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSDate",
                                        ValueDescription = new DateValueDescription()
                                        {
                                             ToolTip = "Parameter Intervallslut anger periodens slutdatum.",
                                             ToolTipTextId="Text_Editor_Selection_IntervalEnd_ToolTip",
                                             Label = "Intervallslut",
                                             LabelTextId = "Text_Editor_Selection_IntervalEnd",
                                             Hidden = false, Nullable = false,
                                             DateType = DateType.DateAndTime,
                                             InclusiveDate = true,
                                             MinValue =  new TSDate( DateTime.MinValue ),
                                             MaxValue=   new TSDate( DateTime.MaxValue), 
                                        }
                                    },


                                    new SimpleClientEditorFieldDescription()
                                    {
                                        ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseSelection",
                                        FieldName = "OrganizationalUnit.Id",
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                        ValueDescription = new ReferenceValueDescription()
                                        {
                                            Label = "Enhet",
                                            LabelTextId = "Text_Editor_Selection_OrganizationalUnit",
                                            Nullable = true,
                                            Predicate = new PredicateCollection(new Relation("OrganizationalUnit.Id", "Id")),
                                            ToolTip="Ange 'Ej vald' och välj enhet längre ned.",
                                            ToolTipTextId="Text_Editor_Selection_OrganizationalUnit_ToolTip",
                                            Uri="LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList"
                                        }
                                    },

                                    new SimpleClientEditorFieldDescription()
                                    {
                                        ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseSelection",
                                        FieldName = "OnlyAttestedData",
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                        ValueDescription = new BoolValueDescription()
                                        {
                                            Label="Endast attesterat data",
                                            LabelTextId = "Text_Editor_Selection_OnlyAttestedData",     
                                            ToolTip="Inkludera endast de personer som har all data attesterad.",
                                            ToolTipTextId="Text_Editor_Selection_OnlyAttestedData_ToolTip",     
                                            Default=new TSBool(false)
                                        }
                                    },

                                    new SimpleClientEditorFieldDescription()
                                    {
                                        ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseSelection",
                                        FieldName = "IfPayrollFlagSet",
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                        ValueDescription = new BoolValueDescription()
                                        {
                                            Label="Inkludera redan körda poster.",
                                            LabelTextId = "Text_Editor_Selection_IfPayrollFlagSet",     
                                            ToolTip="Inkludera redan körda poster.",
                                            ToolTipTextId="Text_Editor_Selection_IfPayrollFlagSet_ToolTip",     
                                            Default=new TSBool(false)
                                        }
                                    },

                                    new SimpleClientEditorFieldDescription()
                                    {
                                        ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseSelection",
                                        FieldName = "SetPayrollFlag",
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                        ValueDescription = new BoolValueDescription()
                                        {
                                            Label="Sätt flaggan som anger att lön är körd.",
                                            LabelTextId = "Text_Editor_Selection_SetPayrollFlag",     
                                            ToolTip="Flaggan kan endast sättas för attesterat data",
                                            ToolTipTextId="Text_Editor_Selection_SetPayrollFlag_ToolTip",     
                                            Default=new TSBool(false)
                                        }
                                    },

                                    new SimpleClientEditorFieldDescription()
                                    {
                                        ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseSelection",
                                        FieldName = "OrganizationalUnits",
                                        TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                        KeyValueList = "OrganizationalUnits",
                                        GetChildValues = r=>
                                        {
                                            // Builds a new list on each call, so callers never get
                                            // the selection's own collection. The record is cast
                                            // to PayrollBaseSelection, and a null record throws
                                            // NullReferenceException when its OrganizationalUnits
                                            // is read.
                                            List<Object> temp = new List<object>();
                                            // A null OrganizationalUnits yields an empty list
                                            // rather than null, so the child editor always
                                            // receives a list.
                                            if (!object.ReferenceEquals(((PayrollBaseSelection)r).OrganizationalUnits, null))
                                            {
                                                // Entries are added in the order the collection
                                                // enumerates them, one child row each.
                                                foreach (OrganizationalUnitEntry o in ((PayrollBaseSelection)r).OrganizationalUnits)
                                                {
                                                    temp.Add(o as Object);
                                                }
                                            }
                                            return temp;
                                        },
                                        ChildEditor = organizationalUnitListEditor,
                                        ValueDescription = new ReferenceValueDescription()
                                        {
                                            Hidden = true,
                                            Predicate = new PredicateCollection()
                                         }
                                    }
                    
                                }
                            }    
                    },



                    ChildEditors = new List<ReferenceValueDescription>()
                    {
                    },

                    DetailedChildEditors = new List<ReferenceValueDescription>()
                    {
                        new ReferenceValueDescription()
                        {
                            // The detailed child editor is addressed by the unit list editor's own
                            // ComponentUri and uses the same KeyValueList, OrganizationalUnits, as
                            // the hidden field above. One2Many is set, and its PredicateCollection
                            // is empty, as is that field's.
                            Uri = organizationalUnitListEditor.ComponentUri,
                            KeyValueList = "OrganizationalUnits",
                            One2Many = true,
                            Predicate = new PredicateCollection()
                        }
                    }, 


                    ActionList = new List<ActionDescription>()
                    {
                        new ActionDescription()
                        {
                            // The run action sits in group Custom1 and lists Id as its only custom
                            // predicate. Only run and Save are declared, so unlike the entry list
                            // editor there is no New or Delete action.
                            Label="Körning",
                            LabelTextId="Text_Editor_Selection_CustomAction_Run",
                            ActOnPreloaded=true,
                            Group = ActionDescription.ActionGroup.Custom1,
                            CustomPredicates=new List<string>() {"Id"}
                        },
                        new ActionDescription()
                        {
                            Label="Spara",
                            LabelTextId="Text_Editor_Selection_Save",
                            Group = ActionDescription.ActionGroup.Save,
                            ActOnPreloaded=true
                        },
                    }


                }
            ).CreateItemDescription();

        }

    }
}
