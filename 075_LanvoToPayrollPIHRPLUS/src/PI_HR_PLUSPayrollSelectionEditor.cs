/*
 * Builds the description of the client editor for a PI_HR_PLUS payroll selection. Create registers
 * the selection and entry types, then fills one SimpleClientEditor with the field group,
 * child-editor links and actions, and returns the result of CreateItemDescription. The lambdas
 * held in the instance fields, plus UpgradeUserSelection, are handed to that editor as delegates,
 * so they run later when the editor calls them, not when Create runs. The editor passed in as
 * organizationalUnitListEditor is used twice: as the child editor of the OrganizationalUnits field
 * and, through its ComponentUri, as the detailed one-to-many child editor.
 */
using LanvoTo;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll;
using LanvoTo.Payroll.PI_HR_PLUS;
using LanvoTo.Payroll.Base;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using System;
using System.Collections.Generic;

namespace LanvoTo.Payroll.PI_HR_PLUS
{
    /// <summary>
    /// Holds no per-call state; every delegate is created in a field initializer, so every editor
    /// built by one instance shares the same delegate objects.
    /// </summary>
    public class PI_HR_PLUSPayrollSelectionEditor
    {
        /// <summary>
        /// Casts the item to PI_HR_PLUSPayrollSelection and wraps its Name in a TSString; any other
        /// type throws InvalidCastException, and a null item throws NullReferenceException when
        /// Name is read.
        /// </summary>
        private ToItemName itemName = (object o) => { return new TSString(((PI_HR_PLUSPayrollSelection)o).Name); }; 
        /// <summary>
        /// Only a null argument is accepted, which asks for a fresh item; any non-null argument
        /// throws ArgumentException rather than copying from it.
        /// </summary>
        private NewDefaultValues defaultValues = (object o) =>
            {
                if (o == null)
                {
                    // DateTime.Today gives the current local date with its time part at midnight,
                    // so the interval bounds below carry no time of day.
                    DateTime t = DateTime.Today;
                    // Steps back to the first day of the month: on the 17th, -17 + 1 = -16 days
                    // lands on the 1st; on the 1st, the offset is 0.
                    t = t.AddDays(-t.Day + 1);
                    // The default interval runs from the first of this month to the first of the
                    // next, e.g. 1 March to 1 April. The organizational unit gets one Identifier
                    // built from two nulls, and company and unit start as empty strings.
                    return new PI_HR_PLUSPayrollSelection()
                    {
                        Name = "<Namn urval>",
                        Description = "<Beskrivning>",
                        IntervalStart = t,
                        IntervalEnd = t.AddMonths(1),
                        OrganizationalUnit = new OrganizationalUnit() { Id = new Identifier[] {new Identifier(null,null)} },
                        IfPayrollFlagSet = false,
                        OnlyAttestedData = false,
                        SetPayrollFlag = false,
                        unit = "",
                        company = ""
                    };
                }
                else throw new ArgumentException();
            };
        /// <summary>
        /// Supplies the rows for the OrganizationalUnits list field by copying the selection's
        /// entries into a new List&lt;object&gt;.
        /// </summary>
        private GetChildValues childValues = (object o) =>
            {
                // A new list is built on every call, so callers can change it without touching the
                // selection's own collection.
                List<object> t = new List<object>();
                // A null collection yields an empty list instead of an exception; ReferenceEquals
                // avoids any overloaded == on the collection type.
                if (!object.ReferenceEquals(((PI_HR_PLUSPayrollSelection)o).OrganizationalUnits, null))
                {
                    // The typed foreach casts each element to OrganizationalUnitEntry, so an
                    // element of another type throws InvalidCastException.
                    foreach (OrganizationalUnitEntry i in ((PI_HR_PLUSPayrollSelection)o).OrganizationalUnits)
                    {
                        t.Add(i);
                    }
                }
                return t;
            };

        /// <summary>
        /// Has nothing to set up; all configuration happens in Create.
        /// </summary>
        public PI_HR_PLUSPayrollSelectionEditor() { }

        /// <summary>
        /// Passed to the editor as TryUpgradeDeserialize: it first parses the stored string in the
        /// current format, then as the older PayrollBaseOptions format. It swallows every exception
        /// along the way and returns null if neither format parses.
        /// </summary>
        private object UpgradeUserSelection(SimpleClientEditor editor, string s)
        {
            object o;
            // The current format is tried first, so a string that parses that way keeps its shape.
            // If Deserialize returns null without throwing, that null is returned and the older
            // format is not tried.
            try { o = editor.Deserialize(s); return o; }
            catch (Exception) { }
            // Converts the older options into PI_HR_PLUSPayrollOptions by copying Config and
            // InstanceName and wrapping the old UserSelection in a new selection with two empty
            // strings. A null result from DeSerialize throws on p.Config, is caught, and falls
            // through to null.
            try { PayrollBaseOptions p = editor.DeSerialize<PayrollBaseOptions>(s); return new PI_HR_PLUSPayrollOptions() { Config = p.Config, InstanceName = p.InstanceName, UserSelection = new PI_HR_PLUSPayrollSelection(string.Empty, string.Empty, p.UserSelection) }; }
            catch (Exception) { }
            // Null signals that neither format could be read.
            return null;
        }

        /// <summary>
        /// Builds the editor description. uri becomes the ComponentUri and customAction goes into
        /// ServiceDescriptionCustom. organizationalUnitListEditor must not be null, because its
        /// ComponentUri is read while the object is being built.
        /// </summary>
        public SimpleClientEditor Create(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
        {
            // Both types are registered before the editor is built, one per call, so they are in
            // place before any of the delegates or deserialization below can run.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(PI_HR_PLUSPayrollSelection) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OrganizationalUnitEntry) });
            
            // The ResourceTypeName strings here and in every field give the full
            // namespace-qualified name of the selection class. They are plain strings, so renaming
            // or moving the class means editing each of them.
            return new SimpleClientEditor()
            {
                ComponentUri = uri,
                Caption = "Löneöverföring Urval",
                ToolTip = "ToolTip",
                
                DescriptionName = new StringValueDescription() { Key = "NameX" },
                
                ItemName = itemName,
                    
                ServiceDescriptionCustom = new ServiceDescriptionCustom() { CustomAction = customAction },
                
                TryUpgradeDeserialize = new TryUpgradeDeserialize(UpgradeUserSelection),

                ResourceTypeName = "LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollSelection",
                
                NewDefaultValues = defaultValues,

                FieldGroupList = new List<SimpleClientEditorFieldGroup>() 
                {
                    new SimpleClientEditorFieldGroup()
                    {
                        // The one field group "Urval" lists every field the editor shows or
                        // carries. Each FieldName must match a member of the selection, such as
                        // Name, IntervalStart, company, unit and the three flags set in the
                        // default values above. OrganizationalUnit.Id is a dotted path into the
                        // nested unit.
                        GroupName = "Urval",
                        ToolTip = "toolTip",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>() 
                        {
                            new SimpleClientEditorFieldDescription()
                            {
                                // A hidden Int32 field marked as the identity; it is the only
                                // field in this group that sets IsIdentity to true, while Name
                                // sets it to false.
                                ResourceTypeName = "LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollSelection",
                                FieldName = "dummyId",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                ValueDescription = new Int32ValueDescription()
                                {
                                    Hidden = true,
                                    IsIdentity = true
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollSelection",
                                FieldName = "Name",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription()
                                {
                                    IsIdentity = false,
                                    ToolTip = "toolTip",
                                    Label = "Namn",
                                    Hidden = false,
                                    Nullable = false,
                                    DefaultValue = new TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 4000
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollSelection",
                                FieldName = "Description",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription()
                                {
                                    Label = "Valfri beskrivande text.",
                                    ToolTip = "Kan användas för att ange när den här parameteruppsättningen skall användas.",
                                    Hidden = false,
                                    Nullable = false,
                                    DefaultValue = new TSString("defaultValue"),
                                    MinLen = 0,
                                    MaxLen = 4000
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollSelection",
                                FieldName = "IntervalStart",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSDate", 
                                ValueDescription = new DateValueDescription()
                                {
                                    ToolTip = "Parameter IntervallStart anger periodens startdatum.",
                                    Label = "Intervallstart",
                                    Hidden = false,
                                    Nullable = false,
                                    MinValue = new TSDate(DateTime.MinValue),
                                    MaxValue = new TSDate(DateTime.MaxValue)
                                } 
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollSelection",
                                FieldName = "IntervalEnd",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSDate", 
                                ValueDescription = new DateValueDescription()
                                {
                                    ToolTip = "Parameter Intervallslut anger periodens slutdatum.",
                                    Label = "Intervallslut",
                                    Hidden = false,
                                    Nullable = false,
                                    DateType = DateType.OnlyDate,
                                    InclusiveDate = true,
                                    MinValue = new TSDate(DateTime.MinValue),
                                    MaxValue = new TSDate(DateTime.MaxValue)
                                } 
                            },
                            
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollSelection",
                                FieldName = "company",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription()
                                {
                                    Label = "Företag HR+",
                                    ToolTip = "Ange HR+ företag(4 tecken).",
                                    Hidden = false,
                                    Nullable = false,
                                    DefaultValue = new TSString(""),
                                    MinLen = 4,
                                    MaxLen = 4
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollSelection",
                                FieldName = "unit",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription()
                                {
                                    Label = "Enhet HR+",
                                    ToolTip = "Ange HR+ enhet(2 tecken).",
                                    Hidden = false,
                                    Nullable = false,
                                    DefaultValue = new TSString(""),
                                    MinLen = 2,
                                    MaxLen = 2
                                }
                            },
                        
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollSelection",
                                FieldName = "OrganizationalUnit.Id",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSRef",
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Hidden = true,
                                    Label = "Enhet",
                                    Nullable = true,
                                    Predicate = new PredicateCollection(new Relation("OrganizationalUnit.Id", "Id")),
                                    ToolTip = "Välj vilken enhet som lön skall köras för.",
                                    Uri = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList"
                                }
                            },

                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollSelection",
                                FieldName = "OnlyAttestedData",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                ValueDescription = new BoolValueDescription()
                                {
                                    Label = "Endast attesterat data",
                                    ToolTip = "Inkludera endast de personer som har all data attesterad.",
                                    Default = new TSBool(false)
                                }
                            },

                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollSelection",
                                FieldName = "IfPayrollFlagSet",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                ValueDescription = new BoolValueDescription()
                                {
                                    Label = "Inkludera redan körda poster.",
                                    ToolTip = "Inkludera även redan rapporterade gubbar.",
                                    Default = new TSBool(false)
                                }
                            },

                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollSelection",
                                FieldName = "SetPayrollFlag",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                                ValueDescription = new BoolValueDescription()
                                {
                                    Label = "Sätt flaggan som anger att lön är körd.",
                                    ToolTip = "Inkludera även redan rapporterade gubbar.",
                                    Default = new TSBool(false)
                                }
                            },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Payroll.PI_HR_PLUS.PI_HR_PLUSPayrollSelection",
                                FieldName = "OrganizationalUnits",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "OrganizationalUnits",
                                GetChildValues = childValues,
                                ChildEditor = organizationalUnitListEditor,
                                ValueDescription = new ReferenceValueDescription() 
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection()
                                }
                            },
                        }
                    }
                },
                ChildEditors = new List<ReferenceValueDescription>(),
                DetailedChildEditors = new List<ReferenceValueDescription>() 
                {
                    new ReferenceValueDescription() 
                    {
                        // Links the detailed child editor to the list editor's URI under the same
                        // "OrganizationalUnits" key as the list field above, marked one-to-many.
                        // The two keys must stay equal for the field and the detailed child editor
                        // to refer to the same collection.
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
                        // There are two actions. "Körning" belongs to the ApplyLogic group and
                        // passes Id as its custom predicate. "Spara" belongs to the Update group.
                        // Both set ActOnPreloaded to true.
                        Label = "Körning",
                        ActOnPreloaded = true,
                        Group = ActionDescription.ActionGroup.ApplyLogic,
                        CustomPredicates = new List<string>() { "Id" }
                    },
                    new ActionDescription() 
                    {
                        Label = "Spara",
                        Group = ActionDescription.ActionGroup.Update,
                        ActOnPreloaded = true
                    }
                }
            }.CreateItemDescription(); 
        }
    }
}
