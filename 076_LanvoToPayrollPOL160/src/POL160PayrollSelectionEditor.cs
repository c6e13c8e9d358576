/*
 * Builds the client-side editor description for a POL160 payroll selection. It has one field group
 * of twelve field descriptions, two actions, and a one-to-many child link to an
 * organizational-unit list editor. Create is the entry point: it registers POL160PayrollSelection
 * and OrganizationalUnitEntry with RegistrateExtraTypes, then calls CreateDetailedListEditor. That
 * method wires the two delegate fields and UpgradeUserSelection into a new SimpleClientEditor. The
 * list editor passed in is used twice, as the detailed child editor by its URI and as the
 * ChildEditor of the OrganizationalUnits field, both under the key "OrganizationalUnits".
 */
using System;
using System.Collections.Generic;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll.Base;
using PRITANEX.Shared.Items;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Payroll.POL160
{
    /// <summary>
    /// Holds no state besides the two delegate fields, so each call to Create builds a fresh editor
    /// that shares the same delegate instances.
    /// </summary>
    public class POL160PayrollSelectionEditor
    {
         /// <summary>
         /// Gives the editor an item's display name by casting the item to POL160PayrollSelection
         /// and wrapping its Name; an item of any other type throws InvalidCastException.
         /// </summary>
         ToItemName titleDescriptionToItemName = delegate (object o) {
             return new TSString(((POL160PayrollSelection)o).Name);
         };
         /// <summary>
         /// Supplies the values for a new item. Only a null oldItem is handled, and any non-null
         /// argument throws ArgumentException, so defaults are never derived from an existing item.
         /// </summary>
         NewDefaultValues newDefaultValues = delegate (object oldItem)
         {
             if (oldItem == null)
             {
                 // DateTime.Today has its time part at midnight, so both interval bounds below
                 // fall on day boundaries.
                 DateTime now = DateTime.Today;
                 // Moves back to the first day of the current month by subtracting Day - 1 days,
                 // so the 17th becomes the 1st (AddDays(-16)) and the 1st stays put (AddDays(0)).
                 now = now.AddDays(-now.Day + 1);
                 // The default interval runs from the first of this month to the first of the next
                 // month. The organizational unit starts with a single Identifier(null, null), and
                 // all three flags start false.
                 return new POL160PayrollSelection()
                 {
                     Name = "<Namn urval>",
                     Description = "<Beskrivning>",
                     IntervalStart = now,
                     IntervalEnd = now.AddMonths(1),
                     OrganizationalUnit = new OrganizationalUnit() { Id = new Identifier[] { new Identifier(null,null) } },
                     IfPayrollFlagSet = false,
                     OnlyAttestedData = false,
                     SetPayrollFlag = false,
                     period = "",
                     company = ""
                 };
             }
             else
                 throw new ArgumentException();
         };
        /// <summary>
        /// Assembles the complete editor description. organizationalUnitListEditor must not be
        /// null, because its ComponentUri is read when the detailed child editors are built and a
        /// null argument would throw NullReferenceException there.
        /// </summary>
        SimpleClientEditor CreateDetailedListEditor(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
        {
            SimpleClientEditor editor = new SimpleClientEditor();
            // The URI passed in by the caller identifies this editor component; it is not the
            // organizational-unit list URI, which comes from the child editor.
            editor.ComponentUri = uri;
            editor.Caption = "Löneöverföring Urval";
            editor.ToolTip = "ToolTip";
            // Points the editor at the description key "NameX"; this key is independent of the
            // titleDescriptionToItemName delegate assigned next.
            editor.DescriptionName = new StringValueDescription() { Key = "NameX" };
            editor.ItemName = titleDescriptionToItemName;
            // Hands the editor the delegate above, so asking it for defaults with an existing item
            // throws rather than copying.
            editor.NewDefaultValues = newDefaultValues;
            // The caller's CustomAction is carried through unchanged inside a
            // ServiceDescriptionCustom.
            editor.ServiceDescriptionCustom = new ServiceDescriptionCustom()
            {
                CustomAction = customAction
            };
            // Stored text goes through UpgradeUserSelection, which tries the current format first
            // and falls back to the older PayrollBaseOptions shape.
            editor.TryUpgradeDeserialize = UpgradeUserSelection;
            // This type name string is repeated in every field description below and has to stay
            // equal to the full name of POL160PayrollSelection in all places at once.
            editor.ResourceTypeName = "LanvoTo.Payroll.POL160.POL160PayrollSelection";
            // No plain child editors; the only child link is the detailed one set on the next
            // line.
            editor.ChildEditors = new List<ReferenceValueDescription>();
            // Links the organizational-unit list editor by its URI as a one-to-many child under
            // the key "OrganizationalUnits", with an empty predicate collection. The same key
            // appears as KeyValueList on the last field description.
            editor.DetailedChildEditors = new List<ReferenceValueDescription> { new ReferenceValueDescription() { Uri = organizationalUnitListEditor.ComponentUri, KeyValueList = "OrganizationalUnits", One2Many = true, Predicate = new PredicateCollection() } };

            editor.FieldGroupList = new List<SimpleClientEditorFieldGroup>
            {
                new SimpleClientEditorFieldGroup() {
                    // A single expanded group holds all twelve field descriptions.
                    GroupName = "Urval",
                    ToolTip = "toolTip",
                    Collapsed = false,
                    FieldList = new   List<LanvoTo.Items.Rubberband.SimpleClientEditorFieldDescription> ()
                    { 
                        new SimpleClientEditorFieldDescription()
                        {
                            // The first field is a hidden integer identity. The next fields, Name
                            // through SetPayrollFlag, match the properties set in
                            // newDefaultValues, with OrganizationalUnit exposed through its Id.
                            // IntervalEnd differs from IntervalStart only by declaring
                            // DateType.FullDateAndTime and InclusiveDate. The period and company
                            // strings are fixed at exactly 4 and 5 characters through equal MinLen
                            // and MaxLen.
                            ResourceTypeName = "LanvoTo.Payroll.POL160.POL160PayrollSelection",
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
                            ResourceTypeName = "LanvoTo.Payroll.POL160.POL160PayrollSelection",
                            FieldName = "Name",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                            ValueDescription = new StringValueDescription()
                            {
                                IsIdentity = false,
                                ToolTip = "Valfritt beskrivande namn för löneöverföringen.",
                                Label = "Namn",
                                Hidden = false,
                                Nullable = false,
                                DefaultValue = new TSString("defaultValue"),
                                MinLen = 0,
                                MaxLen = 4000,
                            }
                        },
                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = "LanvoTo.Payroll.POL160.POL160PayrollSelection",
                            FieldName = "Description",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                            ValueDescription = new StringValueDescription()
                            {
                                Label = "Valfri beskrivande text.",
                                ToolTip = "Kan användas för att ange när den här lönekörningen skall användas.",
                                Hidden = false,
                                Nullable = false,
                                DefaultValue = new TSString("defaultValue"),
                                MinLen = 0,
                                MaxLen = 4000,
                            }
                        },
                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = "LanvoTo.Payroll.POL160.POL160PayrollSelection",
                            FieldName = "IntervalStart",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSDate",
                            ValueDescription = new DateValueDescription()
                            {
                                ToolTip = "Löneperiodens startdatum.",
                                Label = "Intervallstart",
                                Hidden = false,
                                Nullable = false,
                                MinValue = new TSDate(DateTime.MinValue),
                                MaxValue = new TSDate(DateTime.MaxValue),
                            }
                        },
                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = "LanvoTo.Payroll.POL160.POL160PayrollSelection",
                            FieldName = "IntervalEnd",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSDate",
                            ValueDescription = new DateValueDescription()
                            {
                                ToolTip = "Löneperiodens slutdatum.",
                                Label = "Intervallslut",
                                Hidden = false,
                                Nullable = false,
                                DateType= DateType.FullDateAndTime,
                                InclusiveDate = true,
                                MinValue = new TSDate(DateTime.MinValue),
                                MaxValue = new TSDate(DateTime.MaxValue),
                            }
                        },
                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = "LanvoTo.Payroll.POL160.POL160PayrollSelection",
                            FieldName = "period",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                            ValueDescription = new StringValueDescription()
                            {
                                Label = "Löneperiod",
                                ToolTip = "Löneperiod år och månad, 4 siffror.",
                                Hidden = false,
                                Nullable = false,
                                DefaultValue = new TSString(""),
                                MinLen = 4,
                                MaxLen = 4
                            }
                        },
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Payroll.POL160.POL160PayrollSelection",
                                FieldName = "company",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                ValueDescription = new StringValueDescription()
                                {
                                    Hidden = false,
                                    Label = "Företagsnr",
                                    Nullable = false,
                                    DefaultValue = new TSString(""),
                                    ToolTip = "Ange Löne-företagsnr, 5 siffror.",
                                    MinLen = 5,
                                    MaxLen = 5,
                                }
                            },
                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = "LanvoTo.Payroll.POL160.POL160PayrollSelection",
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
                            ResourceTypeName = "LanvoTo.Payroll.POL160.POL160PayrollSelection",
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
                            ResourceTypeName = "LanvoTo.Payroll.POL160.POL160PayrollSelection",
                            FieldName = "IfPayrollFlagSet",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                            ValueDescription = new BoolValueDescription()
                            {
                                Label = "Inkludera redan körda poster.",
                                ToolTip = "Tar även med poster med lön-körd flagga satt.",
                                Default = new TSBool(false)
                            }
                        },
                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = "LanvoTo.Payroll.POL160.POL160PayrollSelection",
                            FieldName = "SetPayrollFlag",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSBool",
                            ValueDescription = new BoolValueDescription()
                            {
                                Label = "Sätt flaggan som anger att lön är körd.",
                                ToolTip = "Tag bort denna vid testkörning.",
                                Default = new TSBool(false)
                            }
                        },
                             new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.Payroll.POL160.POL160PayrollSelection",
                                FieldName = "OrganizationalUnits",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "OrganizationalUnits",
                                GetChildValues = delegate(object o){
                                      // Exposes the selection's OrganizationalUnits entries to the
                                      // child editor as a plain List<object>, one element per
                                      // entry, in enumeration order.
                                      List<object> list = new List<object>();
                                      // ReferenceEquals checks for a null collection without going
                                      // through any overloaded equality operator; when it is null
                                      // the method returns an empty list instead of null.
                                      if (!object.ReferenceEquals(((POL160PayrollSelection)o).OrganizationalUnits, null))
                                      {
                                          foreach (OrganizationalUnitEntry entry in ((POL160PayrollSelection)o).OrganizationalUnits)
                                          {
                                              // Each element is added as-is, so the list holds the
                                              // same OrganizationalUnitEntry objects as the
                                              // selection.
                                              list.Add(entry);
                                          }
                                      } 
                                      return list;
                                    } ,
                               ValueDescription = new ReferenceValueDescription()
                               {
                                   Hidden = true,
                                   Predicate = new PredicateCollection(),      
                               },
                                ChildEditor = organizationalUnitListEditor
                             }
                    }
                }
            };
            // Two actions work on the preloaded item: "Körning" is placed in the Analyze group and
            // carries the custom predicate "Id", and "Spara" is placed in the save group.
            editor.ActionList = new List<ActionDescription>
            {
                new ActionDescription() { Label="Körning", ActOnPreloaded = true, Group = ActionDescription.ActionGroup.Analyze, CustomPredicates = new List<string>{ "Id"} },
                new ActionDescription() { Label="Spara", Group = ActionDescription.ActionGroup.save, ActOnPreloaded = true }
            };
            // The method's result is whatever CreateItemDescription returns for the configured
            // editor, not the local editor variable itself.
            return editor.CreateItemDescription();
        }
        /// <summary>
        /// Reads stored text in two formats. If the editor's own Deserialize throws, the text is
        /// read as PayrollBaseOptions and converted. Any failure in the second attempt is
        /// swallowed, and the method returns null.
        /// </summary>
        private object UpgradeUserSelection(SimpleClientEditor editor, string s)
        {
            try
            {
                // Any exception, not just a format mismatch, sends control to the fallback path.
                return editor.Deserialize(s);
            }
            catch (Exception)
            {
                try
                {
                    // In the older shape the user selection sits directly inside
                    // PayrollBaseOptions and has no POL160-specific wrapper.
                    PayrollBaseOptions po = editor.DeSerialize<PayrollBaseOptions>(s);
                    // Rebuilds the options as POL160PayrollOptions by copying Config and
                    // InstanceName. The old UserSelection is wrapped in a new
                    // POL160PayrollSelection, with two empty strings passed as its first
                    // constructor arguments.
                    return new POL160PayrollOptions() { Config = po.Config, InstanceName = po.InstanceName, UserSelection = new POL160PayrollSelection("", "", po.UserSelection) };
                }
                catch (Exception)
                {
                }
            }
            // Reached only when both attempts threw, so callers must treat null as unreadable
            // text.
            return null;
        }

        /// <summary>
        /// The type registration runs on every call before the editor is built, so repeated calls
        /// register both types again each time.
        /// </summary>
        public SimpleClientEditor Create(string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
         {
             RegistrateExtraTypes.Registrate(new[] { typeof(POL160PayrollSelection) });
             RegistrateExtraTypes.Registrate(new[] { typeof(OrganizationalUnitEntry) });
             // Forwards all three arguments unchanged, so the requirements of
             // CreateDetailedListEditor, including a non-null list editor, apply here too.
             return CreateDetailedListEditor(uri, customAction, organizationalUnitListEditor);
         }
     }
}
