/*
 * Builds the editor definition for an Agresso payroll selection item and returns the result of
 * CreateItemDescription on it. Create fills a SimpleClientEditor with one field group, one
 * detailed child editor for organizational units and two actions. It also hooks in four helpers:
 * the upgrade method and three static delegates that supply the item name, the default values for
 * a new item and the child rows. The editor passed to Create for organizational units is used
 * twice, so both child references point at the same component. The delegates are static and shared
 * by every instance, and they depend only on their argument.
 */
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;

using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using LanvoTo.Payroll.Base;
using LanvoTo.WebTime.Bocif;


namespace LanvoTo.Payroll.Agresso
{
    public class AgressoPayrollSelectionEditor
    {
        /// <summary>
        /// Deserializes stored text in up to two passes. The first pass is the editor's normal
        /// Deserialize, and a result from it is returned as is. If that throws, the text is read as
        /// PayrollBaseOptions and wrapped in Agresso types. If the second pass also throws, both
        /// exceptions are discarded and the method falls through to return null. Create passes this
        /// method as TryUpgradeDeserialize.
        /// </summary>
        private object UpgradeUserSelection(SimpleClientEditor editor, string s)
        {
            try
            {
                // No type check is made here, so whatever Deserialize produces goes straight back
                // to the caller.
                return editor.Deserialize(s);
            }
            catch (Exception)
            {
                try 
                {
                    // This line is reached only after the normal deserialize has thrown. Both
                    // Agresso constructors get two empty strings ahead of the base object, so any
                    // values those arguments feed start out empty for upgraded text.
                    var baseOptions = editor.DeSerialize<PayrollBaseOptions>(s);   
                    // The upgrade builds an AgressoPayrollOptions object and returns only its
                    // selection, so callers receive a selection for upgraded text.
                    return new AgressoPayrollOptions
                        { 
                            Config = new AgressoPayrollConfig("", "", baseOptions.Config), 
                            InstanceName = baseOptions.InstanceName, 
                            UserSelection = new AgressoPayrollSelection
                                ("", "", baseOptions.UserSelection) 
                        }.UserSelection;
                }
                catch(Exception)
                {
                }

            }
            // Null is returned only when both passes have thrown; a successful pass returns
            // earlier.
            return null;
        }
  
        /// <summary>
        /// The argument is cast directly to AgressoPayrollSelection. Another type throws
        /// InvalidCastException, and a null argument throws when Name is read, because the cast
        /// lets null through.
        /// </summary>
        static private ToItemName toItemName = (r) =>                      
        {                                                      
            return new TSString(((AgressoPayrollSelection)r).Name);           
        };    

        /// <summary>
        /// Supplies values only when no item is given. Any non-null argument ends in the
        /// ArgumentException below, so this delegate cannot copy or adjust an existing selection.
        /// </summary>
        static private NewDefaultValues newDefaultValues = (r) =>             
        {                                                      
            if (r == null)                                     
            {                                                  
                // DateTime.Today is the local date, so the default interval follows the machine's
                // time zone.
                DateTime today = DateTime.Today;
                // Moves back to the first day of the current month. For example, on the 17th of a
                // month the call is AddDays(-17 + 1) = AddDays(-16), which lands on the 1st. On
                // the 1st itself the step is AddDays(0), so the date stays the same.
                today = today.AddDays(-today.Day + 1);
                                                               
                // IntervalEnd is the first of the next month, one month after the start.
                // Continuing the example, a start on the 1st of March gives an end on the 1st of
                // April. OrganizationalUnit gets a single Identifier built from two nulls rather
                // than an empty array. The three flags start false, matching the false defaults on
                // the bool fields below. unit and company start as empty strings.
                return new AgressoPayrollSelection 
                { 
                    Name = "<Namn urval>",
                    Description = "<Beskrivning>",
                    IntervalStart = today, 
                    IntervalEnd = today.AddMonths(1), 
                    OrganizationalUnit = new OrganizationalUnit 
                        { Id = new Identifier[] { new Identifier(null, null) } }, 
                    IfPayrollFlagSet = false,
                    OnlyAttestedData = false,
                    SetPayrollFlag = false,
                    unit = "",
                    company = ""
                };                                               
            }                                                  
            // Reached for every non-null argument.
            throw new ArgumentException();
        };

        /// <summary>
        /// Copies the selection's OrganizationalUnits into a new List&lt;object&gt;, so the caller
        /// gets a separate list rather than the collection itself. A null collection gives an empty
        /// list instead of an exception.
        /// </summary>
        static private GetChildValues getChildValues = (r) =>
        {             
            var list = new List<object>();
            // ReferenceEquals checks for a null reference directly, without calling any ==
            // operator the collection's type may define.
            if (!object.ReferenceEquals(((AgressoPayrollSelection)r).OrganizationalUnits, null))
            {
                // The typed foreach variable casts each element, so an element that is not an
                // OrganizationalUnitEntry throws InvalidCastException partway through the copy.
                foreach (OrganizationalUnitEntry entry in ((AgressoPayrollSelection)r).OrganizationalUnits)
                {
                    list.Add(entry);
                }
            }
            return list;
        };         
                                                               
        /// <summary>
        /// uri becomes the editor's ComponentUri, and customAction is wrapped in a
        /// ServiceDescriptionCustom. organizationalUnitListEditor must not be null: its
        /// ComponentUri is read while the initializer runs, and that throws NullReferenceException
        /// before anything is returned.
        /// </summary>
        public SimpleClientEditor Create(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)                                
        {   
            // Both types are passed to RegistrateExtraTypes.Registrate before the editor object is
            // built, one type per call.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(AgressoPayrollSelection) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OrganizationalUnitEntry) });

            // This local is the editor definition itself; the value handed back to the caller is
            // what CreateItemDescription derives from it.
            var itemDescription = new SimpleClientEditor
            {
                ComponentUri = uri,
                Caption = "Löneöverföring Urval",
                ToolTip = "ToolTip",
                DescriptionName = new StringValueDescription
                {
                    Key = "NameX",
                },
                ItemName = toItemName,
                ServiceDescriptionCustom = new ServiceDescriptionCustom { CustomAction = customAction },
                TryUpgradeDeserialize = UpgradeUserSelection,
                ResourceTypeName = typeof(AgressoPayrollSelection).FullName,
                NewDefaultValues = newDefaultValues,
                FieldGroupList = new List<SimpleClientEditorFieldGroup> 
                    { 
                        new SimpleClientEditorFieldGroup
                        { 
                            // Every field names AgressoPayrollSelection as its resource type and
                            // refers to a member by a string FieldName. The compiler does not
                            // check these strings, so renaming a property does not update them.
                            // company is limited to MaxLen 5 with an empty default, while Name and
                            // Description allow up to 4000 characters. Only IntervalEnd sets
                            // DateAndTime and InclusiveDate; IntervalStart keeps its other
                            // settings at their defaults. OrganizationalUnit.Id is a hidden,
                            // nullable reference whose predicate relates OrganizationalUnit.Id to
                            // Id. The OrganizationalUnits field ties together getChildValues, the
                            // passed child editor and KeyValueList "OrganizationalUnits". That
                            // same key is repeated in DetailedChildEditors.
                            GroupName = "Urval",
                            ToolTip = "toolTip",
                            Collapsed = false,
                            FieldList = new List<SimpleClientEditorFieldDescription> 
                            {
                                new SimpleClientEditorFieldDescription
                                {
                                    // dummyId is hidden and is the only field with IsIdentity set
                                    // to true; Name sets it to false explicitly. newDefaultValues
                                    // does not assign dummyId, so a new selection starts with
                                    // whatever default the type gives it.
                                    ResourceTypeName = typeof(AgressoPayrollSelection).FullName,
                                    FieldName = "dummyId",
                                    TSValueTypeName = typeof(TSInt32).FullName,
                                    ValueDescription = new Int32ValueDescription 
                                    { 
                                        Hidden = true,
                                        IsIdentity = true
                                    }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(AgressoPayrollSelection).FullName,
                                    FieldName = "Name",
                                    TSValueTypeName = typeof(TSString).FullName,
                                    ValueDescription = new StringValueDescription 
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
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(AgressoPayrollSelection).FullName,
                                    FieldName = "Description",
                                    TSValueTypeName = typeof(TSString).FullName,
                                    ValueDescription = new StringValueDescription 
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
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(AgressoPayrollSelection).FullName,
                                    FieldName = "IntervalStart",
                                    TSValueTypeName = typeof(TSDate).FullName,
                                    ValueDescription = new DateValueDescription
                                    {
                                        ToolTip = "Parameter IntervallStart anger periodens startdatum.",
                                        Label = "Intervallstart",
                                        Hidden = false,
                                        Nullable = false,
                                        MinValue = new TSDate(DateTime.MinValue),
                                        MaxValue = new TSDate(DateTime.MaxValue)
                                    }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(AgressoPayrollSelection).FullName,
                                    FieldName = "IntervalEnd",
                                    TSValueTypeName = typeof(TSDate).FullName,
                                    ValueDescription = new DateValueDescription
                                    {
                                        ToolTip = "Parameter Intervallslut anger periodens slutdatum.",
                                        Label = "Intervallslut",
                                        Hidden = false,
                                        Nullable = false,
                                        DateType = DateType.DateAndTime,
                                        InclusiveDate = true,
                                        MinValue = new TSDate(DateTime.MinValue),
                                        MaxValue = new TSDate(DateTime.MaxValue)
                                    }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(AgressoPayrollSelection).FullName,
                                    FieldName = "company",
                                    TSValueTypeName = typeof(TSString).FullName,
                                    ValueDescription = new StringValueDescription 
                                    { 
                                        Label = "Löneföretag",
                                        ToolTip = "Ange Agresso företag.",
                                        Hidden = false,
                                        Nullable = false,
                                        DefaultValue = new TSString(""),
                                        MinLen = 0,
                                        MaxLen = 5
                                    }
                                },            
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(AgressoPayrollSelection).FullName,
                                    FieldName = "OrganizationalUnit.Id",
                                    TSValueTypeName = typeof(TSRef).FullName,
                                    ValueDescription = new ReferenceValueDescription 
                                    { 
                                        Hidden = true,
                                        Label = "Enhet",
                                        Nullable = true,
                                        Predicate = new PredicateCollection(new Relation("OrganizationalUnit.Id", "Id")), 
                                        ToolTip = "Välj vilken enhet som lön skall köras för.",
                                        Uri = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList"
                                    },
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(AgressoPayrollSelection).FullName,
                                    FieldName = "OnlyAttestedData",
                                    TSValueTypeName = typeof(TSBool).FullName,
                                    ValueDescription = new BoolValueDescription 
                                    { 
                                        Label = "Endast attesterat data",
                                        ToolTip = "Inkludera endast de personer som har all data attesterad.",
                                        Default = new  TSBool(false)
                                    }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(AgressoPayrollSelection).FullName,
                                    FieldName = "IfPayrollFlagSet",
                                    TSValueTypeName = typeof(TSBool).FullName,
                                    ValueDescription = new BoolValueDescription 
                                    { 
                                        Label = "Inkludera redan körda poster.",
                                        ToolTip = "Inkludera även redan rapporterade gubbar.",
                                        Default = new  TSBool(false)
                                    }
                                },
                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(AgressoPayrollSelection).FullName,
                                    FieldName = "SetPayrollFlag",
                                    TSValueTypeName = typeof(TSBool).FullName,
                                    ValueDescription = new BoolValueDescription 
                                    { 
                                        Label = "Sätt flaggan som anger att lön är körd.",
                                        ToolTip = "Inkludera även redan rapporterade gubbar.",
                                        Default = new  TSBool(false)
                                    }
                                },
                                new SimpleClientEditorFieldDescription                                
                                {
                                    ResourceTypeName = typeof(AgressoPayrollSelection).FullName,
                                    FieldName = "OrganizationalUnits",
                                    TSValueTypeName = typeof(TSItemList).FullName,
                                    KeyValueList = "OrganizationalUnits",
                                    GetChildValues = getChildValues,
                                    ChildEditor = organizationalUnitListEditor,  
                                    ValueDescription = new ReferenceValueDescription 
                                    { 
                                        Hidden = true,
                                        Predicate = new PredicateCollection(), 
                                    }
                                }
                            } 
                        }           
                    },
                ChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription> 
                    { 
                    },
                DetailedChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription> 
                    { 
                        new PRITANEX.Shared.Items.ReferenceValueDescription()
                        {
                            // Points the detailed child editor at the same component that the
                            // OrganizationalUnits field uses as its ChildEditor. Its KeyValueList
                            // string must stay equal to the field's KeyValueList for the two to
                            // refer to the same list. One2Many marks the selection as owning many
                            // organizational unit entries.
                            Uri = organizationalUnitListEditor.ComponentUri,
                            KeyValueList = "OrganizationalUnits", 
                            One2Many = true,
                            Predicate = new PredicateCollection(), 
                        }
                    },
                ActionList = new List<PRITANEX.Shared.Items.ActionDescription> 
                    { 
                        new PRITANEX.Shared.Items.ActionDescription
                        { 
                            // Two actions are defined. The first is in the CUSTOM group and lists
                            // "Id" in CustomPredicates; the second is the SAVE action. Both set
                            // ActOnPreloaded to true.
                            Label = "Körning", 
                            ActOnPreloaded = true,
                            Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.CUSTOM,
                            CustomPredicates = new List<string>() { "Id" }
                        },
                        new PRITANEX.Shared.Items.ActionDescription 
                        { 
                            Label = "Spara", 
                            Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.SAVE,
                            ActOnPreloaded = true
                        }
                    }
            };
            // The return type is SimpleClientEditor, so what the caller receives is whatever
            // CreateItemDescription builds from this definition, not the definition object itself.
            return itemDescription.CreateItemDescription();
        }
    }
}
