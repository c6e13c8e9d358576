/*
 * Builds the client editor description for a payroll transfer selection. Create registers the
 * selection and organizational unit entry types, then fills a SimpleClientEditor with a caption,
 * an item name, default values, one field group of eleven fields, a detailed child editor and two
 * actions, and returns the result of CreateItemDescription. The editor calls back into this class
 * through three lambdas: TryUpgradeDeserialize, which sends stored strings to
 * UpgradeUserSelection, plus NewDefaultValues and GetChildValues. The organizational unit list
 * editor that is passed in serves both as the child editor of the unit list field and as the
 * source of the detailed child editor's Uri.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;
using LanvoTo.Payroll;

namespace LanvoTo.Payroll.PersonecL
{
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
            // The empty catch swallows any exception from the current-format read, so control
            // falls through to the older format.
            try
            {
                selection = editor.Deserialize(s);
                return selection;
            }
            catch
            {

            }

            try
            {
                // Second attempt: the same string is read as PayrollBaseOptions, and its
                // UserSelection is wrapped in a new PersonecLPayrollSelection whose first two
                // constructor arguments are empty strings.
                PayrollBaseOptions old = editor.DeSerialize<PayrollBaseOptions>(s);
                // Config and InstanceName are copied onto the new options object, but only its
                // UserSelection leaves this method, so the copied values are dropped with the
                // temporary object.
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

		/// <summary>
		/// Holds no state; each call to Create builds a new, independent editor.
		/// </summary>
		public PersonecLPayrollSelectionEditor()
		{
		}

		/// <summary>
		/// uri becomes the editor's ComponentUri and customAction is wrapped in a
		/// ServiceDescriptionCustom. organizationalUnitListEditor must not be null, because its
		/// ComponentUri is read when the detailed child editor is built.
		/// </summary>
		public SimpleClientEditor Create(string uri, LanvoTo.Items.Rubberband.CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
		{
            // Both types are registered on every call, before the editor is built, each one in its
            // own single-element array.
            RegistrateExtraTypes.Registrate(new Type[] { typeof(PersonecLPayrollSelection) });
            RegistrateExtraTypes.Registrate(new Type[] { typeof(OrganizationalUnitEntry) });

			SimpleClientEditor simpleClientEditor = new SimpleClientEditor();
			simpleClientEditor.ComponentUri = uri;
			simpleClientEditor.Caption = "Löneöverföring Urval";
			simpleClientEditor.ToolTip = "ToolTip";
			StringValueDescription descriptionName = new StringValueDescription();
			descriptionName.Key = "NameX";
			simpleClientEditor.DescriptionName = descriptionName;
			// Items are named from the selection's Name. The cast throws InvalidCastException if
			// the editor passes any other type.
			ToItemName toItemName = (object X) => {
				return new TSString(((PersonecLPayrollSelection)X).Name);
			};
			simpleClientEditor.ItemName = toItemName;
			ServiceDescriptionCustom serviceDescriptionCustom = new ServiceDescriptionCustom();
			serviceDescriptionCustom.CustomAction = customAction;
			simpleClientEditor.ServiceDescriptionCustom = serviceDescriptionCustom;
			// Stored strings that need upgrading go to UpgradeUserSelection along with whichever
			// editor invokes the callback, which need not be the one built here.
			simpleClientEditor.TryUpgradeDeserialize = (SimpleClientEditor p, string s) => {
				return UpgradeUserSelection(p, s);
			};
			simpleClientEditor.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			// Only a null argument produces a default selection; any other argument reaches the
			// throw below.
			NewDefaultValues newDefaultValue = (object n) => {
				if (n == null)
				{
					DateTime today = System.DateTime.Today;
					// Moves today back to the first of its month. On the 17th, AddDays(-17 + 1) =
					// AddDays(-16) gives the 1st. The cast is needed because AddDays takes a
					// double.
					today = today.AddDays((double)(-today.Day + 1));

					// IntervalEnd is the first day of the next month. The organizational unit
					// starts with a single Identifier whose two strings are null, and the three
					// flags start false, matching the Default of their bool fields.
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
				// Any non-null input ends here with an ArgumentException that carries no message.
				throw new ArgumentException();
			};
			simpleClientEditor.NewDefaultValues = newDefaultValue;
			SimpleClientEditorFieldGroup[] simpleClientEditorFieldGroupArray = new SimpleClientEditorFieldGroup[1];
			SimpleClientEditorFieldGroup simpleClientEditorFieldGroup = new SimpleClientEditorFieldGroup();
			simpleClientEditorFieldGroup.GroupName = "Urval";
			simpleClientEditorFieldGroup.ToolTip = "toolTip";
			simpleClientEditorFieldGroup.Collapsed = false;
			// The array has exactly eleven slots, and indices 0 to 10 are each filled below.
			// Adding a field means enlarging this size too, or the assignment throws
			// IndexOutOfRangeException.
			SimpleClientEditorFieldDescription[] simpleClientEditorFieldDescriptionArray = new SimpleClientEditorFieldDescription[11];
			// A hidden integer field marked as the identity, with no label or tooltip.
			SimpleClientEditorFieldDescription dummyIdField = new SimpleClientEditorFieldDescription();
			dummyIdField.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			dummyIdField.FieldName = "dummyId";
			dummyIdField.TSValueTypeName = "PRITANEX.Shared.Items.TSInt32";
			Int32ValueDescription dummyIdValue = new Int32ValueDescription();
			dummyIdValue.Hidden = true;
			dummyIdValue.IsIdentity = true;
			dummyIdField.ValueDescription = dummyIdValue;
			simpleClientEditorFieldDescriptionArray[0] = dummyIdField;
			// FieldName, ResourceTypeName and TSValueTypeName are plain strings, so the compiler
			// does not check them against the selection's members or the value types.
			SimpleClientEditorFieldDescription nameField = new SimpleClientEditorFieldDescription();
			nameField.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			nameField.FieldName = "Name";
			nameField.TSValueTypeName = "PRITANEX.Shared.Items.TSString";
			StringValueDescription nameValue = new StringValueDescription();
			nameValue.IsIdentity = false;
			nameValue.ToolTip = "toolTip";
			nameValue.Label = "Namn";
			nameValue.Hidden = false;
			nameValue.Nullable = false;
			nameValue.DefaultValue = new TSString("defaultValue");
			nameValue.MinLen = 0;
			nameValue.MaxLen = 4000;
			nameField.ValueDescription = nameValue;
			simpleClientEditorFieldDescriptionArray[1] = nameField;
			SimpleClientEditorFieldDescription descriptionField = new SimpleClientEditorFieldDescription();
			descriptionField.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			descriptionField.FieldName = "Description";
			descriptionField.TSValueTypeName = "PRITANEX.Shared.Items.TSString";
			StringValueDescription descriptionValue = new StringValueDescription();
			descriptionValue.Label = "Valfri beskrivande text.";
			descriptionValue.ToolTip = "Kan användas för att ange när den här parameteruppsättningen skall användas.";
			descriptionValue.Hidden = false;
			descriptionValue.Nullable = false;
			descriptionValue.DefaultValue = new TSString("defaultValue");
			descriptionValue.MinLen = 0;
			descriptionValue.MaxLen = 4000;
			descriptionField.ValueDescription = descriptionValue;
			simpleClientEditorFieldDescriptionArray[2] = descriptionField;
			SimpleClientEditorFieldDescription intervalStartField = new SimpleClientEditorFieldDescription();
			intervalStartField.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			intervalStartField.FieldName = "IntervalStart";
			intervalStartField.TSValueTypeName = "PRITANEX.Shared.Items.TSDate";
			DateValueDescription intervalStartValue = new DateValueDescription();
			intervalStartValue.ToolTip = "Parameter IntervallStart anger periodens startdatum.";
			intervalStartValue.Label = "Intervallstart";
			intervalStartValue.Hidden = false;
			intervalStartValue.Nullable = false;
			// Together with MaxValue below, this allows the whole DateTime range, from year 1 to
			// DateTime.MaxValue.
			intervalStartValue.MinValue = new TSDate(new DateTime(1, 1, 1, 0, 0, 0));
			intervalStartValue.MaxValue = new TSDate(DateTime.MaxValue);
			intervalStartField.ValueDescription = intervalStartValue;
			simpleClientEditorFieldDescriptionArray[3] = intervalStartField;
			SimpleClientEditorFieldDescription intervalEndField = new SimpleClientEditorFieldDescription();
			intervalEndField.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			intervalEndField.FieldName = "IntervalEnd";
			intervalEndField.TSValueTypeName = "PRITANEX.Shared.Items.TSDate";
			DateValueDescription intervalEndValue = new DateValueDescription();
			intervalEndValue.ToolTip = "Parameter Intervallslut anger periodens slutdatum.";
			intervalEndValue.Label = "Intervallslut";
			intervalEndValue.Hidden = false;
			intervalEndValue.Nullable = false;
			// Unlike the start field, the end field sets DateType to DateTime and marks the date
			// as inclusive.
			intervalEndValue.DateType = PRITANEX.Shared.Items.DateType.DateTime;
			intervalEndValue.InclusiveDate = true;
			intervalEndValue.MinValue = new TSDate(new DateTime(1, 1, 1, 0, 0, 0));
			intervalEndValue.MaxValue = new TSDate(DateTime.MaxValue);
			intervalEndField.ValueDescription = intervalEndValue;
			simpleClientEditorFieldDescriptionArray[4] = intervalEndField;
			SimpleClientEditorFieldDescription companyField = new SimpleClientEditorFieldDescription();
			companyField.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			companyField.FieldName = "company";
			companyField.TSValueTypeName = "PRITANEX.Shared.Items.TSString";
			StringValueDescription companyValue = new StringValueDescription();
			companyValue.Label = "Löneföretag";
			companyValue.ToolTip = "Ange PersonecL företag.";
			companyValue.Hidden = false;
			companyValue.Nullable = false;
			companyValue.DefaultValue = new TSString("");
			companyValue.MinLen = 0;
			// MaxLen 5 caps the company text at five characters; the empty default satisfies
			// MinLen 0.
			companyValue.MaxLen = 5;
			companyField.ValueDescription = companyValue;
			simpleClientEditorFieldDescriptionArray[5] = companyField;
			SimpleClientEditorFieldDescription organizationalUnitIdField = new SimpleClientEditorFieldDescription();
			organizationalUnitIdField.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			// The dotted FieldName points into the nested OrganizationalUnit. The field is hidden
			// and nullable, and its predicate relates OrganizationalUnit.Id to Id in the
			// referenced list.
			organizationalUnitIdField.FieldName = "OrganizationalUnit.Id";
			organizationalUnitIdField.TSValueTypeName = "PRITANEX.Shared.Items.TSRef";
			ReferenceValueDescription organizationalUnitIdValue = new ReferenceValueDescription();
			organizationalUnitIdValue.Hidden = true;
			organizationalUnitIdValue.Label = "Enhet";
			organizationalUnitIdValue.Nullable = true;
			organizationalUnitIdValue.Predicate = new PredicateCollection(new Relation[] { new Relation("OrganizationalUnit.Id", "Id") });
			organizationalUnitIdValue.ToolTip = "Välj vilken enhet som lön skall köras för.";
			organizationalUnitIdValue.Uri = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList";
			organizationalUnitIdField.ValueDescription = organizationalUnitIdValue;
			simpleClientEditorFieldDescriptionArray[6] = organizationalUnitIdField;
			SimpleClientEditorFieldDescription onlyAttestedDataField = new SimpleClientEditorFieldDescription();
			onlyAttestedDataField.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			onlyAttestedDataField.FieldName = "OnlyAttestedData";
			onlyAttestedDataField.TSValueTypeName = "PRITANEX.Shared.Items.TSBool";
			BoolValueDescription onlyAttestedDataValue = new BoolValueDescription();
			onlyAttestedDataValue.Label = "Endast attesterat data";
			onlyAttestedDataValue.ToolTip = "Inkludera endast de personer som har all data attesterad.";
			onlyAttestedDataValue.Default = new TSBool(false);
			onlyAttestedDataField.ValueDescription = onlyAttestedDataValue;
			simpleClientEditorFieldDescriptionArray[7] = onlyAttestedDataField;
			SimpleClientEditorFieldDescription ifPayrollFlagSetField = new SimpleClientEditorFieldDescription();
			ifPayrollFlagSetField.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			ifPayrollFlagSetField.FieldName = "IfPayrollFlagSet";
			ifPayrollFlagSetField.TSValueTypeName = "PRITANEX.Shared.Items.TSBool";
			BoolValueDescription ifPayrollFlagSetValue = new BoolValueDescription();
			ifPayrollFlagSetValue.Label = "Inkludera redan körda poster.";
			ifPayrollFlagSetValue.ToolTip = "Inkludera även redan rapporterade gubbar.";
			ifPayrollFlagSetValue.Default = new TSBool(false);
			ifPayrollFlagSetField.ValueDescription = ifPayrollFlagSetValue;
			simpleClientEditorFieldDescriptionArray[8] = ifPayrollFlagSetField;
			SimpleClientEditorFieldDescription setPayrollFlagField = new SimpleClientEditorFieldDescription();
			setPayrollFlagField.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			setPayrollFlagField.FieldName = "SetPayrollFlag";
			setPayrollFlagField.TSValueTypeName = "PRITANEX.Shared.Items.TSBool";
			BoolValueDescription setPayrollFlagValue = new BoolValueDescription();
			setPayrollFlagValue.Label = "Sätt flaggan som anger att lön är körd.";
			setPayrollFlagValue.ToolTip = "Inkludera även redan rapporterade gubbar.";
			setPayrollFlagValue.Default = new TSBool(false);
			setPayrollFlagField.ValueDescription = setPayrollFlagValue;
			simpleClientEditorFieldDescriptionArray[9] = setPayrollFlagField;
			SimpleClientEditorFieldDescription organizationalUnitsField = new SimpleClientEditorFieldDescription();
			organizationalUnitsField.ResourceTypeName = "LanvoTo.Payroll.PersonecL.PersonecLPayrollSelection";
			organizationalUnitsField.FieldName = "OrganizationalUnits";
			organizationalUnitsField.TSValueTypeName = "PRITANEX.Shared.Items.TSItemList";
			// This is the same key that the detailed child editor further down uses for the unit
			// list.
			organizationalUnitsField.KeyValueList = "OrganizationalUnits";
			// Returns the selection's OrganizationalUnits as a list of objects, and a null
			// collection gives an empty list instead of an exception. The foreach casts each
			// element to OrganizationalUnitEntry, so an element of another type throws
			// InvalidCastException.
			LanvoTo.Items.Rubberband.GetChildValues getChildValues = (object r) => {
				List<object> objs = new List<object>();
				if (!object.ReferenceEquals(((PersonecLPayrollSelection)r).OrganizationalUnits, null))
				{
					foreach (OrganizationalUnitEntry organizationalUnit in ((PersonecLPayrollSelection)r).OrganizationalUnits)
					{
						objs.Add(organizationalUnit);
					}
				}
				return objs;
			};
			organizationalUnitsField.GetChildValues = getChildValues;
			// Child rows are edited with the editor passed in, the same one whose ComponentUri
			// supplies the detailed child editor's Uri.
			organizationalUnitsField.ChildEditor = organizationalUnitListEditor;
			ReferenceValueDescription organizationalUnitsValue = new ReferenceValueDescription();
			organizationalUnitsValue.Hidden = true;
			// An empty relation array gives a predicate with no relations.
			organizationalUnitsValue.Predicate = new PredicateCollection(new Relation[0]);
			organizationalUnitsField.ValueDescription = organizationalUnitsValue;
			simpleClientEditorFieldDescriptionArray[10] = organizationalUnitsField;
			// The List constructor copies the array, so later changes to the array do not reach
			// the group.
			simpleClientEditorFieldGroup.FieldList = new List<SimpleClientEditorFieldDescription>(simpleClientEditorFieldDescriptionArray);
			simpleClientEditorFieldGroupArray[0] = simpleClientEditorFieldGroup;
			simpleClientEditor.FieldGroupList = new List<SimpleClientEditorFieldGroup>(simpleClientEditorFieldGroupArray);
			// ChildEditors is an empty list; the unit list is wired up only as a detailed child
			// editor.
			simpleClientEditor.ChildEditors = new List<ReferenceValueDescription>(new ReferenceValueDescription[0]);
			simpleClientEditor.DetailedChildEditors = new List<ReferenceValueDescription>()
			{
				new ReferenceValueDescription()
				{
					// Reading ComponentUri here throws NullReferenceException when
					// organizationalUnitListEditor is null. One2Many and the shared KeyValueList
					// tie this entry to the OrganizationalUnits field.
					Uri = organizationalUnitListEditor.ComponentUri,
					KeyValueList = "OrganizationalUnits",
					One2Many = true,
					Predicate = new PredicateCollection(new Relation[0])
				}
			};
			// Both actions act on preloaded items. The run action sits in the built-in payroll
			// group and names Id as a custom predicate; the save action sits in the built-in save
			// group.
			simpleClientEditor.ActionList = new List<ActionDescription>(new ActionDescription[] { new ActionDescription()
			{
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
			// The description is created only after every property above has been set on the
			// editor.
			return simpleClientEditor.CreateItemDescription();
		}
	}
}
