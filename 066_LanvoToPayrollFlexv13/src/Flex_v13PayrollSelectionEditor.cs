/*
 * Builds the editor description for a payroll selection: a SimpleClientEditor whose fields map a
 * Flex_v13Selection's name, description, date interval, pay day, organizational unit reference and
 * three flags, plus a hidden list of organizational units that is edited through a separate child
 * editor. Create registers the selection and unit entry types, then wires in three static
 * delegates. One turns a selection into its display name, one creates the default values for a new
 * selection, and one lists the selection's units for the child editor. UpgradeUserSelection is
 * attached as the fallback deserializer; it turns strings that only read as PayrollBaseOptions
 * into Flex_v13Options. The finished description is run through CreateItemDescription and
 * returned.
 */
using System;
using System.Collections.Generic;

using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;

using PRITANEX.Shared.Items;

namespace LanvoTo.Payroll.Flex_v13
{
    /// <summary>
    /// Payroll selection editor.
    /// </summary>
    public class Flex_v13PayrollSelectionEditor
    {
        /// <summary>
        /// Gives the display name of an edited item by wrapping the selection's Name in a TSString;
        /// any object that is not a Flex_v13Selection makes the cast throw InvalidCastException.
        /// </summary>
        private static ToItemName toItemName = ((obj) => 
        {
            var s = (Flex_v13Selection)obj;
            return new TSString(s.Name);
        });
        
        /// <summary>
        /// Creates the starting values for a new selection. It accepts only a null argument; any
        /// non-null object throws ArgumentException instead of being copied or merged.
        /// </summary>
        private static NewDefaultValues newDefaultValues = (obj) =>
        {
            if (obj == null)
            {
                // DateTime.Today is the local date with its time part at midnight, so the interval
                // bounds below carry no time of day.
                var iDate = DateTime.Today;
                // Moves to the first day of the current month by stepping back Day - 1 days: on
                // the 17th, AddDays(-16) lands on the 1st, and on the 1st, AddDays(0) leaves the
                // date unchanged.
                iDate = iDate.AddDays(-iDate.Day + 1);

                // The interval runs from the first of this month to the first of the next, e.g. 1
                // March to 1 April. Pay day defaults to today, all three flags start false, and
                // the organizational unit starts with an Id array holding one Identifier built
                // from two nulls rather than a null array.
                var selection = new Flex_v13Selection
                {
                    Name = "<Namn urval>", 
                    Description = "<Beskrivning>", 
                    IntervalStart = iDate, 
                    IntervalEnd = iDate.AddMonths(1), 
                    PayDay = DateTime.Today,
                    OrganizationalUnit = new OrganizationalUnit() { Id = new Identifier[] { new Identifier(null, null) } },
                    IfPayrollFlagSet = false,
                    OnlyAttestedData = false,
                    SetPayrollFlag = false
                };

                return selection;
            }
            else
                throw new ArgumentException();
        };

        /// <summary>
        /// Supplies the items for the hidden "OrganizationalUnits" field, which the child editor
        /// then shows. It copies each element of the selection's OrganizationalUnits into a new
        /// list of objects, so the caller gets a separate list and not the selection's own
        /// collection.
        /// </summary>
        private static GetChildValues OrganisationalUnitListGetChildValues = ((obj) => 
            {
                // The argument must be a Flex_v13Selection; any other type makes the cast throw.
                var spec = (Flex_v13Selection)obj;

                List<object> childValues = new List<object>();

                // ReferenceEquals bypasses any overloaded equality operator. A null collection
                // skips the loop, so the caller gets an empty list and never null.
                if (!ReferenceEquals(spec.OrganizationalUnits, null))
                {
                    foreach (var au in spec.OrganizationalUnits)
                        childValues.Add(au);
                }

                return childValues;
            });

        /// <summary>
        /// Fallback deserializer for stored editor data. It first tries the editor's normal
        /// Deserialize and returns that object. If that throws, it reads the string as
        /// PayrollBaseOptions and copies Config and InstanceName into a new Flex_v13Options. The
        /// old UserSelection is passed, together with today's date, to a Flex_v13Selection
        /// constructor. If both attempts throw, the exceptions are swallowed and null is returned,
        /// so callers must handle null.
        /// </summary>
        private object UpgradeUserSelection(SimpleClientEditor editor, string s)
        {
            object org;

            try
            {
                org = editor.Deserialize(s);
                return org;
            }
            catch (Exception)
            {
                try
                {
                    // Reached only when the normal deserialization threw; any exception from this
                    // second attempt is discarded by the empty catch below.
                    var po = editor.DeSerialize<PayrollBaseOptions>(s);

                    return new Flex_v13Options
                    {
                        Config = po.Config,
                        InstanceName = po.InstanceName,
                        UserSelection = new Flex_v13Selection(DateTime.Today, po.UserSelection)
                    };
                }
                catch (Exception)
                {
                }
            }

            // Reached only when both deserialization attempts failed.
            return null;
        }

        /// <summary>
        /// Builds and returns the editor description. uri becomes the component URI, and
        /// customAction is placed in ServiceDescriptionCustom. organizationalUnitListEditor serves
        /// as the child editor of the unit list, and its ComponentUri is read for the detailed
        /// child editor entry. A null editor therefore makes this method throw
        /// NullReferenceException.
        /// </summary>
        public SimpleClientEditor Create(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
        {
            // Both types are registered before the description is built, and every call to Create
            // registers them again.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(Flex_v13Selection) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OrganizationalUnitEntry) });

            // Every field below repeats the selection's full type name as ResourceTypeName, so all
            // of them describe members of one Flex_v13Selection. The editor's display name comes
            // from toItemName, and new items come from newDefaultValues.
            var sElemDesc = new SimpleClientEditor
                {
                    ComponentUri = uri,

                    Caption = "Löneöverföring Urval",
                    CaptionTextId = "Text_Editor_Selection_Caption",

                    ToolTip = "ToolTip",
                    ToolTipTextId = "Text_Editor_Selection_Caption_ToolTip",

                    DescriptionName = new StringValueDescription()
                    {
                        Key = "NameX",
                    },

                    ItemName = toItemName,
                    
                    ServiceDescriptionCustom = new ServiceDescriptionCustom
                    {
                        CustomAction = customAction,
                    },

                    TryUpgradeDeserialize = UpgradeUserSelection,

                    ResourceTypeName = typeof(Flex_v13Selection).FullName,

                    NewDefaultValues = newDefaultValues,

                    FieldGroupList = new List<SimpleClientEditorFieldGroup>
                    {
                        new SimpleClientEditorFieldGroup
                        {
                            // A single expanded group holds all fields. Each FieldName is a member
                            // path on the selection: "OrganizationalUnit.Id" reaches into the
                            // nested unit, while "OrganizationalUnits" names the list handled by
                            // the child editor.
                            GroupName = "Urval",
                            GroupNameTextId = "Text_Editor_Selection_GroupName",

                            ToolTip = "toolTip",
                            ToolTipTextId = "Text_Editor_Selection_GroupName_ToolTip",

                            Collapsed = false,

                            FieldList = new List<SimpleClientEditorFieldDescription>()
                            {
                                new SimpleClientEditorFieldDescription 
                                {
                                    // "dummyId" is hidden and is the only field marked IsIdentity
                                    // = true; Name sets IsIdentity to false explicitly.
                                    ResourceTypeName = typeof(Flex_v13Selection).FullName,

                                    FieldName = "dummyId", 
                                    TSValueTypeName = typeof(TSInt32).FullName, 
                                    ValueDescription = new Int32ValueDescription()
                                    {
                                        Hidden = true,
                                        IsIdentity = true
                                    }
                                },

                                new SimpleClientEditorFieldDescription 
                                {
                                    ResourceTypeName = typeof(Flex_v13Selection).FullName,

                                    FieldName = "Name", 
                                    TSValueTypeName = typeof(TSString).FullName, 
                                    ValueDescription = new StringValueDescription()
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

                                new SimpleClientEditorFieldDescription 
                                {
                                    ResourceTypeName = typeof(Flex_v13Selection).FullName,

                                    FieldName = "Description", 
                                    TSValueTypeName = typeof(TSString).FullName, 
                                    ValueDescription = new StringValueDescription()
                                    { 
                                        Label = "Fri text; kan användas för att ange när den här parameteruppsättningen skall användas.", 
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

                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(Flex_v13Selection).FullName,

                                    FieldName = "IntervalStart",
                                    TSValueTypeName = typeof(TSDate).FullName,
                                    ValueDescription = new DateValueDescription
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

                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(Flex_v13Selection).FullName,

                                    FieldName = "IntervalEnd",                                    
                                    TSValueTypeName = typeof(TSDate).FullName,
                                    ValueDescription = new DateValueDescription
                                    {
                                        ToolTip = "Parameter Intervallslut anger periodens slutdatum.",
                                        ToolTipTextId = "Text_Editor_Selection_IntervalEnd_ToolTip",

                                        Label = "Intervallslut",
                                        LabelTextId = "Text_Editor_Selection_IntervalEnd",

                                        Hidden = false,
                                        Nullable = false,
                                        DateType = DateType.Date,
                                        InclusiveDate = true,
                                        MinValue = new TSDate(DateTime.MinValue),
                                        MaxValue = new TSDate(DateTime.MaxValue)
                                    }
                                },

                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(Flex_v13Selection).FullName,

                                    FieldName = "PayDay",                                    
                                    TSValueTypeName = typeof(TSDate).FullName,
                                    ValueDescription = new DateValueDescription
                                    {
                                        ToolTip = "Anger lönens utbetalningsdatum",
                                        ToolTipTextId = "Text_Editor_Selection_PayDay_ToolTip",

                                        Label = "Utbetalningsdatum",
                                        LabelTextId = "Text_Editor_Selection_PayDay",
                                        
                                        Hidden = false,
                                        Nullable = false,
                                        DateType = DateType.Paydate,
                                        InclusiveDate = true,
                                        MinValue = new TSDate(DateTime.MinValue),
                                        MaxValue = new TSDate(DateTime.MaxValue)
                                    }
                                },

                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(Flex_v13Selection).FullName,

                                    FieldName = "OrganizationalUnit.Id", 
                                    TSValueTypeName = typeof(TSRef).FullName, 
                                    ValueDescription = new ReferenceValueDescription()
                                    { 
                                        Label = "Enhet", 
                                        LabelTextId = "Text_Editor_Selection_OrganizationalUnit",
                                        Nullable = true,
                                        Predicate = new PredicateCollection(new Relation("OrganizationalUnit.Id", "Id")),
                                        ToolTip = "Ange 'Ej vald' och välj enhet längre ned.",
                                        ToolTipTextId = "Text_Editor_Selection_OrganizationalUnit_ToolTip",

                                        Uri = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList"
                                    }
                                },

                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(Flex_v13Selection).FullName,

                                    FieldName = "OnlyAttestedData", 
                                    TSValueTypeName = typeof(TSBool).FullName, 
                                    ValueDescription = new BoolValueDescription
                                    {
                                        Label = "Endast attesterat data",
                                        LabelTextId = "Text_Editor_Selection_OnlyAttestedData",

                                        ToolTip = "Inkludera endast de personer som har all data attesterad.",
                                        ToolTipTextId = "Text_Editor_Selection_OnlyAttestedData_ToolTip",

                                        Default = new TSBool(false)
                                    }
                                },

                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(Flex_v13Selection).FullName,

                                    FieldName = "IfPayrollFlagSet", 
                                    TSValueTypeName = typeof(TSBool).FullName, 
                                    ValueDescription = new BoolValueDescription()
                                    {
                                        Label = "Inkludera redan körda poster.", 
                                        LabelTextId = "Text_Editor_Selection_IfPayrollFlagSet",

                                        ToolTip = "Inkludera redan körda poster.", 
                                        ToolTipTextId = "Text_Editor_Selection_IfPayrollFlagSet_ToolTip",

                                        Default = new TSBool(false)
                                    }
                                },

                                new SimpleClientEditorFieldDescription
                                {
                                    ResourceTypeName = typeof(Flex_v13Selection).FullName,

                                    FieldName = "SetPayrollFlag", 
                                    TSValueTypeName = typeof(TSBool).FullName, 
                                    ValueDescription = new BoolValueDescription()
                                    {
                                        Label = "Sätt flaggan som anger att lön är körd.", 
                                        LabelTextId = "Text_Editor_Selection_SetPayrollFlag",

                                        ToolTip = "Flaggan kan endast sättas för attesterat data", 
                                        ToolTipTextId = "Text_Editor_Selection_SetPayrollFlag_ToolTip",

                                        Default = new TSBool(false)
                                    }
                                },

                                new SimpleClientEditorFieldDescription 
                                {
                                    ResourceTypeName = typeof(Flex_v13Selection).FullName,

                                    FieldName = "OrganizationalUnits", 
                                    TSValueTypeName = typeof(TSItemList).FullName, 
                                    KeyValueList = "OrganizationalUnits",
                                    GetChildValues = OrganisationalUnitListGetChildValues,
                                    ChildEditor = organizationalUnitListEditor,
                                    ValueDescription = new ReferenceValueDescription {  
                                        Hidden = true,
                                        Predicate = new PredicateCollection(), 
                                    }
                                },
                            }
                        },
                    },

                    // Child editors are always kept up to date.
                    ChildEditors = new List<ReferenceValueDescription>(),
                        
                    // Child editors are updated only when the 'database' is written.
                    DetailedChildEditors = new List<ReferenceValueDescription>() { new ReferenceValueDescription()
                        {
                            // This entry links the child editor by its ComponentUri through the
                            // same "OrganizationalUnits" key list as the hidden field above, as a
                            // one-to-many relation with an empty predicate collection.
                            Uri = organizationalUnitListEditor.ComponentUri, 
                            KeyValueList = "OrganizationalUnits", 
                            One2Many = true, 
                            Predicate = new PredicateCollection()
                        },
                    },

                    ActionList = new List<ActionDescription>
                    {
                        new ActionDescription
                        {
                            // The custom run action works on preloaded data and lists "Id" as its
                            // custom predicate; the save action that follows also acts on
                            // preloaded data but has no custom predicates.
                            Label = "Körning", 
                            LabelTextId = "Text_Editor_Selection_CustomAction_Run",
                            ActOnPreloaded = true, 
                            Group = ActionDescription.ActionGroup.Custom, 
                            CustomPredicates = new List<string>()
                            {
                                "Id"
                            }
                        },

                        new ActionDescription
                        {
                            Label = "Spara", 
                            LabelTextId = "Text_Editor_Selection_Save",
                            Group = ActionDescription.ActionGroup.Save, 
                            ActOnPreloaded = true
                        },                  
                    },
                };

            // The result of CreateItemDescription is cast with "as", so Create returns null
            // instead of throwing if that result is not a SimpleClientEditor.
            return sElemDesc.CreateItemDescription() as SimpleClientEditor;
        }
    }
}
