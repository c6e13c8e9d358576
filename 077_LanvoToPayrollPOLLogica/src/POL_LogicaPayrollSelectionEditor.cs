/*
 * Builds the editor description for a payroll selection item and supplies a fallback for reading
 * stored selections. Create registers the selection and unit-entry types, configures one
 * SimpleClientEditor (caption, default-value factory, a single field group, child editors and two
 * actions) and returns what CreateItemDescription makes from it. UpgradeUserSelection is plugged
 * in as TryUpgradeDeserialize. It is reached when the editor reads a stored value, and it tries
 * the current format before falling back to the base options format. The organizational-unit list
 * editor passed to Create is used both as the child editor of the OrganizationalUnits field and,
 * through its ComponentUri, as a detailed child editor, so it must be built first and must not be
 * null.
 */
using System.ComponentModel;
using System;

using LanvoTo.Items.Rubberband;
using System.Collections.Generic;

namespace LanvoTo.Payroll.POL_Logica
{
	/// <summary>
	/// Holds no state; Create can be called once per editor instance it should produce.
	/// </summary>
	public class POL_LogicaPayrollSelectionEditor
	{
		/// <summary>
		/// Returns the value read in the current format, otherwise an upgraded
		/// POL_LogicaPayrollOptions, otherwise null; every exception from either attempt is
		/// swallowed, so callers see only null on failure.
		/// </summary>
		private object UpgradeUserSelection(SimpleClientEditor editor, string s)
		{
			try {
				// First attempt: whatever the editor's own Deserialize yields for the string.
				return editor.Deserialize (s);
			} catch (Exception) {
				try {
					// Fallback: read the string as base payroll options and carry over Config,
					// InstanceName and the old selection, passing three empty strings as the other
					// constructor arguments.
					Base.PayrollBaseOptions payrollBaseOptions = editor.DeSerialize<Base.PayrollBaseOptions>(s);

					return new POL_LogicaPayrollOptions ()
					{
						Config = payrollBaseOptions.Config,
						InstanceName = payrollBaseOptions.InstanceName,
						UserSelection = new POL_LogicaPayrollSelection("", "","",payrollBaseOptions.UserSelection)
					};
				} catch(Exception) {
				}
			}
			// Reached only when both attempts threw, since the inner catch is empty.
			return null;
		}

		/// <summary>
		/// Returns the item description made from the configured editor, not the SimpleClientEditor
		/// object built here.
		/// </summary>
		public SimpleClientEditor Create (string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor)
		{
			// Both the selection type and the OrganizationalUnitEntry type held in its
			// OrganizationalUnits list are registered before the editor is configured.
			RegistrateExtraTypes.Registrate (new Type[] {typeof(POL_LogicaPayrollSelection)});
			RegistrateExtraTypes.Registrate (new Type[] {typeof(OrganizationalUnitEntry)});

			SimpleClientEditor full;

			// ItemName casts each item to POL_LogicaPayrollSelection, so any other item type
			// throws InvalidCastException; every field below repeats the same ResourceTypeName
			// string as the editor.
			SimpleClientEditor simpleClientEditor = new SimpleClientEditor {
				ComponentUri = uri,
				Caption = "Löneöverföring Urval",
				ToolTip = "ToolTip",
				DescriptionName = new PRITANEX.Shared.Items.StringValueDescription { Key = "NameX" },
				ItemName = new ToItemName (r => new PRITANEX.Shared.Items.TSString (((POL_LogicaPayrollSelection)r).Name)),
				ServiceDescriptionCustom = new ServiceDescriptionCustom() {CustomAction = customAction},
				TryUpgradeDeserialize = UpgradeUserSelection,

				ResourceTypeName = "LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",

				NewDefaultValues = r=> {
					// The factory only creates a fresh selection when given null; any non-null
					// argument falls through to the ArgumentException below.
					if(r==null)
					{
						DateTime t = DateTime.Today;
						// Moves today back to day 1 of its month: on day 17, AddDays(-16) lands on
						// day 1, and IntervalEnd becomes day 1 of the next month.
						t=t.AddDays (-t.Day + 1);
						// The new selection starts with a unit holding one Identifier built from
						// two nulls, all three flags false, and empty period, year and company
						// strings.
						return new POL_LogicaPayrollSelection () {
							Name = "<Namn urval>"
							, Description="<Beskrivning>"
							, IntervalStart = t 
							, IntervalEnd = t.AddMonths (1)
							, OrganizationalUnit= new WebTime.Bocif.OrganizationalUnit{Id = new WebTime.Bocif.Identifier[] {new WebTime.Bocif.Identifier(null,null)}}
							, IfPayrollFlagSet = false
							, OnlyAttestedData = false
							, SetPayrollFlag = false
						  
							, period = ""
							,year= ""
							,company= ""
						  

						};
					}
					// Thrown for every non-null input, so the factory cannot derive defaults from
					// an existing item.
					throw new ArgumentException ();
				},
					
				FieldGroupList = new List<SimpleClientEditorFieldGroup>(new SimpleClientEditorFieldGroup[]
					{
						new SimpleClientEditorFieldGroup
						{
							// Field rules in this group: dummyId is a hidden identity, year and
							// period allow at most 2 characters, company needs exactly 5 (MinLen
							// and MaxLen are both 5), and OrganizationalUnit.Id is a hidden
							// nullable reference whose relation maps it to Id in the unit list
							// named by Uri.
							GroupName = "Urval", ToolTip="toolTip", Collapsed = false, FieldList = new List<SimpleClientEditorFieldDescription> (new SimpleClientEditorFieldDescription[] {
									new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",FieldName = "dummyId"
									, TSValueTypeName = "PRITANEX.Shared.Items.TSInt32"
									, ValueDescription = new PRITANEX.Shared.Items.Int32ValueDescription {Hidden = true, IsIdentity = true}
									},

									new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",FieldName = "Name",
										TSValueTypeName = "PRITANEX.Shared.Items.TSString"
										, ValueDescription = new PRITANEX.Shared.Items.StringValueDescription {IsIdentity = false, ToolTip="toolTip", Label="Namn", Hidden = false, Nullable = false,DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"), MinLen = 0, MaxLen=4000}
									},
									new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",FieldName = "Description",
										TSValueTypeName = "PRITANEX.Shared.Items.TSString"
										, ValueDescription = new PRITANEX.Shared.Items.StringValueDescription {Label="Valfri beskrivande text.",ToolTip="Kan användas för att ange när den här parameteruppsättningen skall användas.", Hidden = false, Nullable = false,DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"), MinLen = 0, MaxLen=4000}
									},
									new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",FieldName = "IntervalStart",
										TSValueTypeName = "PRITANEX.Shared.Items.TSDate"
										, ValueDescription = new PRITANEX.Shared.Items.DateValueDescription{ToolTip="Parameter IntervallStart anger periodens startdatum.",Label="Intervallstart", Hidden = false, Nullable = false
											, MinValue = new PRITANEX.Shared.Items.TSDate(DateTime.MinValue), MaxValue = new PRITANEX.Shared.Items.TSDate (DateTime.MaxValue)}
									},
									new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",FieldName = "IntervalEnd",
										TSValueTypeName = "PRITANEX.Shared.Items.TSDate"
										, ValueDescription = new PRITANEX.Shared.Items.DateValueDescription{ToolTip="Parameter Intervallslut anger periodens slutdatum.",Label="Intervallslut", Hidden = false, Nullable = false
											, DateType = PRITANEX.Shared.Items.DateType.DateOnly
											,InclusiveDate = true
											, MinValue = new PRITANEX.Shared.Items.TSDate(DateTime.MinValue), MaxValue = new PRITANEX.Shared.Items.TSDate (DateTime.MaxValue)}
									},
									new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",FieldName = "year",
										TSValueTypeName = "PRITANEX.Shared.Items.TSString"
										, ValueDescription = new PRITANEX.Shared.Items.StringValueDescription {Label="Årtal", ToolTip="Löneperiodens årtal, två siffror.", Hidden = false, Nullable = false,DefaultValue = new PRITANEX.Shared.Items.TSString(""), MinLen = 0, MaxLen=2}
									},
									new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",FieldName = "period",
										TSValueTypeName = "PRITANEX.Shared.Items.TSString"
										, ValueDescription = new PRITANEX.Shared.Items.StringValueDescription {Label="Period", ToolTip="Löneperiodens månad, två siffror.", Hidden = false, Nullable = false,DefaultValue = new PRITANEX.Shared.Items.TSString(""), MinLen = 0, MaxLen=2}
									},
									new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",FieldName = "company",
										TSValueTypeName = "PRITANEX.Shared.Items.TSString"
										, ValueDescription = new PRITANEX.Shared.Items.StringValueDescription {Hidden = false, Label="Företagsnr", Nullable = false, DefaultValue = new PRITANEX.Shared.Items.TSString(""), ToolTip="Ange Löne-företagsnr, 5 siffror.", MinLen=5, MaxLen=5}
									},
									new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",FieldName = "OrganizationalUnit.Id",
										TSValueTypeName = "PRITANEX.Shared.Items.TSRef"
										, ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription {Hidden = true, Label = "Enhet", Nullable=true
											, Predicate=new PRITANEX.Shared.Items.PredicateCollection(new PRITANEX.Shared.Items.Relation[]{new PRITANEX.Shared.Items.Relation("OrganizationalUnit.Id","Id")})
											, ToolTip="Välj vilken enhet som lön skall köras för."
											, Uri="LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList"}
									},
									new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",FieldName = "OnlyAttestedData",
										TSValueTypeName = "PRITANEX.Shared.Items.TSBool"
										, ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription{Label="Endast attesterat data", ToolTip="Inkludera endast de personer som har all data attesterad.", Default=new PRITANEX.Shared.Items.TSBool(false)}
									},
									new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",FieldName = "IfPayrollFlagSet",
										TSValueTypeName = "PRITANEX.Shared.Items.TSBool"
										, ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription{Label="Inkludera redan körda poster.", ToolTip="Inkludera även redan rapporterade gubbar.", Default=new PRITANEX.Shared.Items.TSBool(false)}
									},
									new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",FieldName = "SetPayrollFlag",
										TSValueTypeName = "PRITANEX.Shared.Items.TSBool"
										, ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription{Label="Sätt flaggan som anger att lön är körd.", ToolTip="Inkludera även redan rapporterade gubbar.", Default=new PRITANEX.Shared.Items.TSBool(false)}
									},
									new SimpleClientEditorFieldDescription{ResourceTypeName="LanvoTo.Payroll.POL_Logica.POL_LogicaPayrollSelection",FieldName = "OrganizationalUnits",
										TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
										KeyValueList = "OrganizationalUnits",
										GetChildValues = r=>{
											// Copies the selection's OrganizationalUnits into a
											// fresh List<object> so the child editor gets a plain
											// object list.
											List<object> l = new List<object> ();
											// A null list yields an empty result rather than null,
											// so a selection without units shows no children.
											if(!ReferenceEquals(((POL_LogicaPayrollSelection)r).OrganizationalUnits, null))
											{
												// The typed foreach casts each element to
												// OrganizationalUnitEntry; an element of another
												// type throws InvalidCastException.
												foreach(OrganizationalUnitEntry p in ((POL_LogicaPayrollSelection)r).OrganizationalUnits)
													l.Add(p);
											}
											// Every call builds a new list, so changes to it do
											// not reach the selection's own collection.
											return l;
										},
										ChildEditor = organizationalUnitListEditor, 
										ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription {Hidden = true, Predicate = new PRITANEX.Shared.Items.PredicateCollection()}
									}
								})
						}
					}
				),

				ChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>(new PRITANEX.Shared.Items.ReferenceValueDescription[]{
					}),

				DetailedChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription> (new PRITANEX.Shared.Items.ReferenceValueDescription[]{
						new PRITANEX.Shared.Items.ReferenceValueDescription{Uri=organizationalUnitListEditor.ComponentUri, KeyValueList="OrganizationalUnits", One2Many = true, Predicate=new PRITANEX.Shared.Items.PredicateCollection()}
					}),


				ActionList = new List<PRITANEX.Shared.Items.ActionDescription>(new PRITANEX.Shared.Items.ActionDescription[]{
						new PRITANEX.Shared.Items.ActionDescription{Label="Körning", ActOnPreloaded = true, Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Report, CustomPredicates = new List<string>(new string[]{"Id"})}
					  , new PRITANEX.Shared.Items.ActionDescription{Label="Spara", Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Create, ActOnPreloaded = true}
					})
			};

			// The editor description is built only after all properties above are set, so anything
			// configured on simpleClientEditor after this call is not part of the returned result.
			full = simpleClientEditor.CreateItemDescription ();

			return full;
		}

	}
}
