using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;
using LanvoTo.Payroll;

namespace LanvoTo.Payroll.PersonecL
{
	/// <summary>
	/// Builds the editor description for a saved payroll-transfer selection: its fields, its
	/// defaults for new items, the upgrade of older saved strings, and the run and save actions.
	/// </summary>
	public class PersonecLPayrollSelectionEditor
	{
        /// <summary>
        /// Reads a saved selection string. It first tries the current format and, if that throws,
        /// tries to read it as an older PayrollBaseOptions and returns the PersonecLPayrollSelection built from it.
        /// Returns null when neither format can be read, so callers must handle null as a setting
        /// that could not be upgraded.
        /// </summary>
        private object UpgradeUserSelection(SimpleClientEditor editor, string s)
        {
            object selection;
            // The current format is tried first, so a string that already deserializes is returned
            // unchanged and never goes through the conversion below. Any exception here is
            // swallowed on purpose so the older format still gets a try.
            try
            {
                selection = editor.Deserialize(s);
                return selection;
            }
            catch
            {

            }

            // Older settings carry only Config, InstanceName and a base UserSelection. The new
            // selection wraps that base selection and gets an empty first and second argument,
            // because the old format has no values for them.
            try
            {
                PayrollBaseOptions old = editor.DeSerialize<PayrollBaseOptions>(s);
                return (new PersonecLPayrollOptions()
                {
                    Config = old.Config
                    ,
                    InstanceName = old.InstanceName
                    ,
                    UserSelection = new PersonecLPayrollSelection("", "", old.UserSelection)
                }).UserSelection;
            }
            catch
            {
			}
            return null;
        }

		public PersonecLPayrollSelectionEditor()
		{
		}

		/// <summary>
		/// Builds a new description on every call. organizationalUnitListEditor must be non-null,
		/// because its ComponentUri is read for the detailed child editor and it is also set as the
		/// child editor of the OrganizationalUnits field.
		/// </summary>
		public SimpleClientEditor Create(string uri, LanvoTo.Items.Rubberband.CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
		{
            // Both types are registered before the editor is built. They show up only as runtime
            // values here, PersonecLPayrollSelection as the resource and OrganizationalUnitEntry
            // as the list elements, so registering them up front lets the serializer resolve them.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(PersonecLPayrollSelection) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OrganizationalUnitEntry) });

			SimpleClientEditor simpleClientEditor = new SimpleClientEditor();
			simpleClientEditor.ComponentUri = uri;
			simpleClientEditor.Caption = "Löneöverföring Urval";
			simpleClientEditor.ToolTip = "ToolTip";
			StringValueDescription stringValueDescription = new StringValueDescription();
			stringValueDescription.Key = "NameX";
			simpleClientEditor.DescriptionName = stringValueDescription;
			// The item name is read by casting to PersonecLPayrollSelection, so every item this
			// editor lists must be of that type or the cast throws.
			ToItemName toItemName = (object X) => {
				return new TSString(((PersonecLPayrollSelection)X).Name);
			};
			simpleClientEditor.ItemName = toItemName;
			ServiceDescriptionCustom simpleClientEditor2 = new ServiceDescriptionCustom();
			simpleClientEditor2.CustomAction = customAction;
			simpleClientEditor.ServiceDescriptionCustom = simpleClientEditor2;
			// Lets saved strings in the older format still open. See UpgradeUserSelection for the
			// order of attempts and the null result.
			simpleClientEditor.TryUpgradeDeserialize = (SimpleClientEditor p, string s) => {
				return UpgradeUserSelection(p, s);
			};
			simpleClientEditor.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			// Only a null argument gets defaults. Any other value throws ArgumentException, so
			// this delegate can't be used to copy or reset an existing item.
			NewDefaultValues newDefaultValue = (object n) => {
				if (n == null)
				{
					DateTime today = System.DateTime.Today;
					// Moves today back to the first of its month: with today on the 17th,
					// AddDays(-17 + 1) = AddDays(-16) lands on the 1st. The time part is already
					// midnight because DateTime.Today carries no time of day.
					today = today.AddDays((double)(-today.Day + 1));

					return new PersonecLPayrollSelection()
					{
						Name = "<Namn urval>",
						Description = "<Beskrivning>",
						IntervalStart = today,
						IntervalEnd = today.AddMonths(1),
						OrganizationalUnit = new OrganizationalUnit()
						{
							Id = new Identifier[]
							{
								new Identifier((string) null, (string) null)
							}
						},
						IfPayrollFlagSet = false,
						OnlyAttestedData = false,
						SetPayrollFlag = false,
						unit = "",
						company = ""
					};

				}
				throw new ArgumentException();
			};
			simpleClientEditor.NewDefaultValues = newDefaultValue;
			SimpleClientEditorFieldGroup[] simpleClientEditorFieldGroupArray = new SimpleClientEditorFieldGroup[1];
			SimpleClientEditorFieldGroup simpleClientEditorFieldGroup = new SimpleClientEditorFieldGroup();
			simpleClientEditorFieldGroup.GroupName = "Urval";
			simpleClientEditorFieldGroup.ToolTip = "toolTip";
			simpleClientEditorFieldGroup.Collapsed = false;
			// The size 11 must match the number of field descriptions filled in below, indexes 0
			// to 10. If a field is added without growing the array, it throws; if the array grows
			// without a new field, a null entry is left in FieldList.
			SimpleClientEditorFieldDescription[] simpleClientEditorFieldDescriptionArray = new SimpleClientEditorFieldDescription[11];
			SimpleClientEditorFieldDescription simpleClientEditorFieldDescription = new SimpleClientEditorFieldDescription();
			simpleClientEditorFieldDescription.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			simpleClientEditorFieldDescription.FieldName = "dummyId";
			simpleClientEditorFieldDescription.TSValueTypeName = "PRITANEX.Shared.Items.TSInt32";
			Int32ValueDescription int32ValueDescription = new Int32ValueDescription();
			int32ValueDescription.Hidden = true;
			// A hidden identity field of type TSInt32. The editor needs an identity column, even
			// though the selection itself has no visible key.
			int32ValueDescription.IsIdentity = true;
			simpleClientEditorFieldDescription.ValueDescription = int32ValueDescription;
			simpleClientEditorFieldDescriptionArray[0] = simpleClientEditorFieldDescription;
			SimpleClientEditorFieldDescription simpleClientEditorFieldDescription2 = new SimpleClientEditorFieldDescription();
			simpleClientEditorFieldDescription2.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			simpleClientEditorFieldDescription2.FieldName = "Name";
			simpleClientEditorFieldDescription2.TSValueTypeName = "PRITANEX.Shared.Items.TSString";
			StringValueDescription stringValueDescription1 = new StringValueDescription();
			stringValueDescription1.IsIdentity = false;
			stringValueDescription1.ToolTip = "toolTip";
			stringValueDescription1.Label = "Namn";
			stringValueDescription1.Hidden = false;
			stringValueDescription1.Nullable = false;
			stringValueDescription1.DefaultValue = new TSString("defaultValue");
			stringValueDescription1.MinLen = 0;
			stringValueDescription1.MaxLen = 4000;
			simpleClientEditorFieldDescription2.ValueDescription = stringValueDescription1;
			simpleClientEditorFieldDescriptionArray[1] = simpleClientEditorFieldDescription2;
			SimpleClientEditorFieldDescription simpleClientEditorFieldDescription4 = new SimpleClientEditorFieldDescription();
			simpleClientEditorFieldDescription4.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			simpleClientEditorFieldDescription4.FieldName = "Description";
			simpleClientEditorFieldDescription4.TSValueTypeName = "PRITANEX.Shared.Items.TSString";
			StringValueDescription stringValueDescription2 = new StringValueDescription();
			stringValueDescription2.Label = "Valfri beskrivande text.";
			stringValueDescription2.ToolTip = "Kan användas för att ange när den här parameteruppsättningen skall användas.";
			stringValueDescription2.Hidden = false;
			stringValueDescription2.Nullable = false;
			stringValueDescription2.DefaultValue = new TSString("defaultValue");
			stringValueDescription2.MinLen = 0;
			stringValueDescription2.MaxLen = 4000;
			simpleClientEditorFieldDescription4.ValueDescription = stringValueDescription2;
			simpleClientEditorFieldDescriptionArray[2] = simpleClientEditorFieldDescription4;
			SimpleClientEditorFieldDescription simpleClientEditorFieldDescription6 = new SimpleClientEditorFieldDescription();
			simpleClientEditorFieldDescription6.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			simpleClientEditorFieldDescription6.FieldName = "IntervalStart";
			simpleClientEditorFieldDescription6.TSValueTypeName = "PRITANEX.Shared.Items.TSDate";
			DateValueDescription dateValueDescription = new DateValueDescription();
			dateValueDescription.ToolTip = "Parameter IntervallStart anger periodens startdatum.";
			dateValueDescription.Label = "Intervallstart";
			dateValueDescription.Hidden = false;
			dateValueDescription.Nullable = false;
			// MinValue is DateTime.MinValue written out, so together with MaxValue the date range
			// is not limited.
			dateValueDescription.MinValue = new TSDate(new DateTime(1, 1, 1, 0, 0, 0));
			dateValueDescription.MaxValue = new TSDate(DateTime.MaxValue);
			simpleClientEditorFieldDescription6.ValueDescription = dateValueDescription;
			simpleClientEditorFieldDescriptionArray[3] = simpleClientEditorFieldDescription6;
			SimpleClientEditorFieldDescription simpleClientEditorFieldDescription8 = new SimpleClientEditorFieldDescription();
			simpleClientEditorFieldDescription8.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			simpleClientEditorFieldDescription8.FieldName = "IntervalEnd";
			simpleClientEditorFieldDescription8.TSValueTypeName = "PRITANEX.Shared.Items.TSDate";
			DateValueDescription dateValueDescription1 = new DateValueDescription();
			dateValueDescription1.ToolTip = "Parameter Intervallslut anger periodens slutdatum.";
			dateValueDescription1.Label = "Intervallslut";
			dateValueDescription1.Hidden = false;
			dateValueDescription1.Nullable = false;
			dateValueDescription1.DateType = PRITANEX.Shared.Items.DateType.DateTime;
			dateValueDescription1.InclusiveDate = true;
			dateValueDescription1.MinValue = new TSDate(new DateTime(1, 1, 1, 0, 0, 0));
			dateValueDescription1.MaxValue = new TSDate(DateTime.MaxValue);
			simpleClientEditorFieldDescription8.ValueDescription = dateValueDescription1;
			simpleClientEditorFieldDescriptionArray[4] = simpleClientEditorFieldDescription8;
			SimpleClientEditorFieldDescription simpleClientEditorFieldDescription10 = new SimpleClientEditorFieldDescription();
			simpleClientEditorFieldDescription10.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			simpleClientEditorFieldDescription10.FieldName = "company";
			simpleClientEditorFieldDescription10.TSValueTypeName = "PRITANEX.Shared.Items.TSString";
			StringValueDescription stringValueDescription3 = new StringValueDescription();
			stringValueDescription3.Label = "Löneföretag";
			stringValueDescription3.ToolTip = "Ange PersonecL företag.";
			stringValueDescription3.Hidden = false;
			stringValueDescription3.Nullable = false;
			stringValueDescription3.DefaultValue = new TSString("");
			stringValueDescription3.MinLen = 0;
			// The company code may be at most 5 characters, and its default is empty.
			stringValueDescription3.MaxLen = 5;
			simpleClientEditorFieldDescription10.ValueDescription = stringValueDescription3;
			simpleClientEditorFieldDescriptionArray[5] = simpleClientEditorFieldDescription10;
			SimpleClientEditorFieldDescription simpleClientEditorFieldDescription12 = new SimpleClientEditorFieldDescription();
			simpleClientEditorFieldDescription12.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			simpleClientEditorFieldDescription12.FieldName = "OrganizationalUnit.Id";
			simpleClientEditorFieldDescription12.TSValueTypeName = "PRITANEX.Shared.Items.TSRef";
			ReferenceValueDescription referenceValueDescription = new ReferenceValueDescription();
			referenceValueDescription.Hidden = true;
			referenceValueDescription.Label = "Enhet";
			referenceValueDescription.Nullable = true;
			referenceValueDescription.Predicate = new PredicateCollection(new Relation[] { new Relation("OrganizationalUnit.Id", "Id") });
			referenceValueDescription.ToolTip = "Välj vilken enhet som lön skall köras för.";
			referenceValueDescription.Uri = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList";
			simpleClientEditorFieldDescription12.ValueDescription = referenceValueDescription;
			simpleClientEditorFieldDescriptionArray[6] = simpleClientEditorFieldDescription12;
			SimpleClientEditorFieldDescription simpleClientEditorFieldDescription14 = new SimpleClientEditorFieldDescription();
			simpleClientEditorFieldDescription14.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			simpleClientEditorFieldDescription14.FieldName = "OnlyAttestedData";
			simpleClientEditorFieldDescription14.TSValueTypeName = "PRITANEX.Shared.Items.TSBool";
			BoolValueDescription boolValueDescription = new BoolValueDescription();
			boolValueDescription.Label = "Endast attesterat data";
			boolValueDescription.ToolTip = "Inkludera endast de personer som har all data attesterad.";
			boolValueDescription.Default = new TSBool(false);
			simpleClientEditorFieldDescription14.ValueDescription = boolValueDescription;
			simpleClientEditorFieldDescriptionArray[7] = simpleClientEditorFieldDescription14;
			SimpleClientEditorFieldDescription simpleClientEditorFieldDescription16 = new SimpleClientEditorFieldDescription();
			simpleClientEditorFieldDescription16.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			simpleClientEditorFieldDescription16.FieldName = "IfPayrollFlagSet";
			simpleClientEditorFieldDescription16.TSValueTypeName = "PRITANEX.Shared.Items.TSBool";
			BoolValueDescription boolValueDescription1 = new BoolValueDescription();
			boolValueDescription1.Label = "Inkludera redan körda poster.";
			boolValueDescription1.ToolTip = "Inkludera även redan rapporterade gubbar.";
			boolValueDescription1.Default = new TSBool(false);
			simpleClientEditorFieldDescription16.ValueDescription = boolValueDescription1;
			simpleClientEditorFieldDescriptionArray[8] = simpleClientEditorFieldDescription16;
			SimpleClientEditorFieldDescription simpleClientEditorFieldDescription18 = new SimpleClientEditorFieldDescription();
			simpleClientEditorFieldDescription18.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			simpleClientEditorFieldDescription18.FieldName = "SetPayrollFlag";
			simpleClientEditorFieldDescription18.TSValueTypeName = "PRITANEX.Shared.Items.TSBool";
			BoolValueDescription boolValueDescription2 = new BoolValueDescription();
			boolValueDescription2.Label = "Sätt flaggan som anger att lön är körd.";
			boolValueDescription2.ToolTip = "Inkludera även redan rapporterade gubbar.";
			boolValueDescription2.Default = new TSBool(false);
			simpleClientEditorFieldDescription18.ValueDescription = boolValueDescription2;
			simpleClientEditorFieldDescriptionArray[9] = simpleClientEditorFieldDescription18;
			SimpleClientEditorFieldDescription simpleClientEditorFieldDescription20 = new SimpleClientEditorFieldDescription();
			simpleClientEditorFieldDescription20.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			simpleClientEditorFieldDescription20.FieldName = "OrganizationalUnits";
			simpleClientEditorFieldDescription20.TSValueTypeName = "PRITANEX.Shared.Items.TSItemList";
			simpleClientEditorFieldDescription20.KeyValueList = "OrganizationalUnits";
			LanvoTo.Items.Rubberband.GetChildValues getChildValues = (object r) => {
				List<object> objs = new List<object>();
				// A selection with a null OrganizationalUnits list yields an empty child list
				// rather than throwing.
				if (!object.ReferenceEquals(((PersonecLPayrollSelection)r).OrganizationalUnits, null))
				{
					foreach (OrganizationalUnitEntry organizationalUnit in ((PersonecLPayrollSelection)r).OrganizationalUnits)
					{
						objs.Add(organizationalUnit);
					}
				}
				return objs;
			};
			simpleClientEditorFieldDescription20.GetChildValues = getChildValues;
			simpleClientEditorFieldDescription20.ChildEditor = organizationalUnitListEditor;
			ReferenceValueDescription referenceValueDescription1 = new ReferenceValueDescription();
			referenceValueDescription1.Hidden = true;
			referenceValueDescription1.Predicate = new PredicateCollection(new Relation[0]);
			simpleClientEditorFieldDescription20.ValueDescription = referenceValueDescription1;
			simpleClientEditorFieldDescriptionArray[10] = simpleClientEditorFieldDescription20;
			// The field order shown in the group follows the array indexes above.
			simpleClientEditorFieldGroup.FieldList = new List<SimpleClientEditorFieldDescription>(simpleClientEditorFieldDescriptionArray);
			simpleClientEditorFieldGroupArray[0] = simpleClientEditorFieldGroup;
			simpleClientEditor.FieldGroupList = new List<SimpleClientEditorFieldGroup>(simpleClientEditorFieldGroupArray);
			simpleClientEditor.ChildEditors = new List<ReferenceValueDescription>(new ReferenceValueDescription[0]);
			// The detailed child editor is linked to the list editor through its ComponentUri and
			// the shared KeyValueList name "OrganizationalUnits". That name must match the
			// KeyValueList set on the OrganizationalUnits field above.
			simpleClientEditor.DetailedChildEditors = new List<ReferenceValueDescription>()
			{
				new ReferenceValueDescription()
				{
					Uri = organizationalUnitListEditor.ComponentUri,
					KeyValueList = "OrganizationalUnits",
					One2Many = true,
					Predicate = new PredicateCollection(new Relation[0])
				}
			};
			simpleClientEditor.ActionList = new List<ActionDescription>(new ActionDescription[] { new ActionDescription()
			{
				// The run action is given "Id" as a custom predicate. Both actions work on the
				// item already loaded in the editor.
				Label = "Körning",
				ActOnPreloaded = true,
				Group = ActionDescription.ActionGroup.BuiltIn_EditPayroll,
				CustomPredicates = new List<string>() { "Id" }
			}, new ActionDescription()
			{
				Label = "Spara",
				Group = ActionDescription.ActionGroup.BuiltIn_EditSave,
				ActOnPreloaded = true
			} });
			return simpleClientEditor.CreateItemDescription();
		}
	}
}
