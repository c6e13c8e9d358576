/*
 * Builds the description of a client editor for a payroll selection record, which has a period
 * interval, year and period codes, an organizational unit, flag options and a child list of
 * organizational unit entries. Create registers the selection and entry types, then configures a
 * SimpleClientEditor with captions, a default-value factory, one field group, a detailed child
 * editor, and Run and Save actions. It returns the result of CreateItemDescription. The caller
 * passes in the organizational unit list editor, which serves both as the child editor of the
 * OrganizationalUnits field and as the source of the detailed child editor's URI, so it must
 * already exist when Create is called. UpgradeUserSelection is the deserialization fallback that
 * lets data stored in an older options format still load.
 */
using System;
using System.Collections.Generic;

using LanvoTo.WebTime.Bocif;

using LanvoTo.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.SvLon
{
	/// <summary>
	/// Holds no state; each call to Create builds a new, independent editor description.
	/// </summary>
	public class SvLonPayrollSelectionEditor
	{
		public SvLonPayrollSelectionEditor()
		{
		}

		/// <summary>
		/// Hooked into the editor as TryUpgradeDeserialize. It first tries the current format, then
		/// the older PayrollBaseOptions format, and returns null if neither parses. Exceptions from
		/// both attempts are swallowed, so a caller only ever sees the null result.
		/// </summary>
		private object UpgradeUserSelection( SimpleClientEditor editor, string s )
		{
			// Try to load as is.
			try
			{
                // Current format; if this succeeds, the older-format attempt is never made.
                object o = editor.Deserialize( s );
                return o;
			}
			catch
			{
			}

            // Backward compatible: Try to load as older type.
            try
            {
                // Older format: the base options are converted field by field into a new
                // SvLonPayrollOptions.
                PayrollBaseOptions o1 = editor.DeSerialize<PayrollBaseOptions>( s );
                SvLonPayrollOptions o2 = new SvLonPayrollOptions();
                o2.Config = o1.Config;
                o2.InstanceName = o1.InstanceName;
                // The old selection is wrapped with "00" for both extra string arguments, the same
                // placeholder that NewDefaultValues uses for period and year.
                o2.UserSelection = new SvLonPayrollSelection( "00", "00", o1.UserSelection );
                return o2;
            }
            catch
            {
            }

            // Reached only when both deserialization attempts threw.
            return null;
		}

		/// <summary>
		/// Builds the editor for the component at uri. organizationalUnitListEditor must not be
		/// null, because its ComponentUri is read when the detailed child editors are set up.
		/// </summary>
		public SimpleClientEditor Create( string uri, CustomAction customAction, SimpleClientEditor organizationalUnitListEditor )
		{
            // Both types are registered before the editor is configured, so they are known before
            // any deserialization goes through it. Each call to Create registers them again.
            RegistrateExtraTypes.Registrate( new Type[] { typeof( SvLonPayrollSelection ) } );
            RegistrateExtraTypes.Registrate( new Type[] { typeof( OrganizationalUnitEntry ) } );

			SimpleClientEditor scea = new SimpleClientEditor() {

				ComponentUri = uri
				
				, Caption = "Löneöverföring Urval"
				, CaptionTextId = "Text_Editor_SvLon_Selection_Caption"
				, ToolTip = "ToolTip"
				, ToolTipTextId = "Text_Editor_SvLon_Selection_Caption_ToolTip"
				, DescriptionName = new PRITANEX.Shared.Items.StringValueDescription() { Key = "NameX" }
			};

			// The display name is taken from the selection's Name. The cast means any object that
			// is not a SvLonPayrollSelection throws InvalidCastException here.
			scea.ItemName = new ToItemName( o => new PRITANEX.Shared.Items.TSString( ((SvLonPayrollSelection) o).Name ) );
            // The action supplied by the caller is attached to the service description.
            scea.ServiceDescriptionCustom = new ServiceDescriptionCustom() { CustomAction = customAction };

            // Try to load data in another format. Needed for backward compatibility.
            scea.TryUpgradeDeserialize = UpgradeUserSelection;

			//
			//	Resource type name
			//
			scea.ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollSelection";

			//
			//	New return the default values.
			//
			scea.NewDefaultValues = new NewDefaultValues( o =>
			{
				// Defaults are produced only when no source object is given; any non-null argument
				// reaches the ArgumentException below.
				if( o == null )
				{
					// Today's date without a time part, so the interval boundaries fall at
					// midnight.
					DateTime d = DateTime.Today;
					// Moves to the first day of the current month. For example, on the 17th,
					// AddDays(-17 + 1) goes back 16 days, to the 1st.
					d = d.AddDays( - d.Day + 1 );

					// The new selection covers one calendar month, for example from the 1st of
					// March to the 1st of April. It has placeholder texts, all flags false, "00"
					// for period and year, and an OrganizationalUnit holding a single Identifier
					// built from two nulls.
					return new SvLonPayrollSelection()
					{
						Name = "<Namn urval>"
						, Description = "<Beskrivning>"
						, IntervalStart = d
						, IntervalEnd = d.AddMonths( 1 )
						, OrganizationalUnit = new OrganizationalUnit() { Id = new Identifier[] { new Identifier( null, null ) } }
                        , IfPayrollFlagSet = false
                        , OnlyAttestedData = false
                        , SetPayrollFlag = false
                        , period = "00"
                        , year = "00"
					};
				}

				// A non-null argument is rejected; this factory only creates new records.
				throw new ArgumentException();
			} );

			//
			//	Field groups
			//
			scea.FieldGroupList = new List<SimpleClientEditorFieldGroup>( new SimpleClientEditorFieldGroup[] { 
			
				new SimpleClientEditorFieldGroup()
				{
					// All selection fields sit in this one group, which is shown expanded. Each
					// field description names the same resource type as scea.ResourceTypeName, and
					// FieldName matches the member it edits.
					GroupName = "Urval"
					, GroupNameTextId = "Text_Editor_SvLon_Selection_GroupName"
					, ToolTip = "toolTip"
					, ToolTipTextId = "Text_Editor_SvLon_Selection_GroupName_ToolTip"
					, Collapsed = false
					, FieldList = new List<SimpleClientEditorFieldDescription>( new SimpleClientEditorFieldDescription[] {

						// DummyId
						new SimpleClientEditorFieldDescription()
						{
							// Hidden identity field. The year and period fields below allow at
							// most 2 characters, and the organizational unit field links
							// OrganizationalUnit.Id to the Id of the referenced list.
							ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollSelection"
							, FieldName = "dummyId"
							, TSValueTypeName = "PRITANEX.Shared.Items.TSInt32"
							, ValueDescription = new PRITANEX.Shared.Items.Int32ValueDescription() 
							{
								Hidden = true
								, IsIdentity = true
							}
						}
						
						, new SimpleClientEditorFieldDescription()
						{
							ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollSelection"
							, FieldName = "Name"
							, TSValueTypeName = "PRITANEX.Shared.Items.TSString"
							, ValueDescription = new PRITANEX.Shared.Items.StringValueDescription() {
								
								IsIdentity = false
								, ToolTip = "toolTip"
								, ToolTipTextId = "Text_Editor_SvLon_Selection_Name_ToolTip"
								, Label = "Namn"
								, LabelTextId = "Text_Editor_SvLon_Selection_Name"
								, Hidden = false
								, Nullable = false
								, DefaultValue = new PRITANEX.Shared.Items.TSString( "defaultValue" )
								, MinLen = 0
								, MaxLen = 4000
							}
						}

						, new SimpleClientEditorFieldDescription()
						{
							ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollSelection"
							, FieldName = "Description"
							, TSValueTypeName = "PRITANEX.Shared.Items.TSString"
							, ValueDescription = new PRITANEX.Shared.Items.StringValueDescription() {
								
								Label = "Fri text; kan användas för att ange när den här parameteruppsättningen skall användas."
								, LabelTextId = "Text_Editor_SvLon_Selection_Description"
								, ToolTip = "toolTip"
								, ToolTipTextId = "Text_Editor_SvLon_Selection_Description_ToolTip"
								, Hidden = false
								, Nullable = false
								, DefaultValue = new PRITANEX.Shared.Items.TSString( "defaultValue" )
								, MinLen = 0
								, MaxLen = 4000
							}
						}

						, new SimpleClientEditorFieldDescription()
						{
							ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollSelection"
							, FieldName = "IntervalStart"
							, TSValueTypeName = "PRITANEX.Shared.Items.TSDate"
							, ValueDescription = new PRITANEX.Shared.Items.DateValueDescription() {
								
								ToolTip = "Parameter IntervalStart anger periodens startdatum."
								, ToolTipTextId = "Text_Editor_SvLon_Selection_IntervalStart_ToolTip"
								, Label = "Intervalstart"
								, LabelTextId = "Text_Editor_SvLon_Selection_IntervalStart"
								, Hidden = false
								, Nullable = false
								, MinValue = new PRITANEX.Shared.Items.TSDate( DateTime.MinValue )
								, MaxValue = new PRITANEX.Shared.Items.TSDate( DateTime.MaxValue )
							}
						}

						, new SimpleClientEditorFieldDescription()
						{
							ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollSelection"
							, FieldName = "IntervalEnd"
							, TSValueTypeName = "PRITANEX.Shared.Items.TSDate"
							, ValueDescription = new PRITANEX.Shared.Items.DateValueDescription() {
								
								ToolTip = "Parameter Intervalslut anger periodens slutdatum."
								, ToolTipTextId = "Text_Editor_SvLon_Selection_IntervalEnd_ToolTip"
								, Label = "Intervalslut"
								, LabelTextId = "Text_Editor_SvLon_Selection_IntervalEnd"
								, Hidden = false
								, Nullable = false
								, DateType = PRITANEX.Shared.Items.DateType.DATE
                                , InclusiveDate = true
								, MinValue = new PRITANEX.Shared.Items.TSDate( DateTime.MinValue )
								, MaxValue = new PRITANEX.Shared.Items.TSDate( DateTime.MaxValue )
							}
						}

						, new SimpleClientEditorFieldDescription()
						{
							ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollSelection"
							, FieldName = "year"
							, TSValueTypeName = "PRITANEX.Shared.Items.TSString"
							, ValueDescription = new PRITANEX.Shared.Items.StringValueDescription() {
								
								Label = "Årets slutsiffror"
								, LabelTextId = "Text_Editor_SvLon_Selection_Year"
								, ToolTip = ""
								, ToolTipTextId = "Text_Editor_SvLon_Selection_Year_ToolTip"
								, Hidden = false
								, Nullable = false
								, DefaultValue = new PRITANEX.Shared.Items.TSString( "" )
								, MinLen = 0
								, MaxLen = 2
							}
						}

						, new SimpleClientEditorFieldDescription()
						{
							ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollSelection"
							, FieldName = "period"
							, TSValueTypeName = "PRITANEX.Shared.Items.TSString"
							, ValueDescription = new PRITANEX.Shared.Items.StringValueDescription() {
								
								Label = "Period"
								, LabelTextId = "Text_Editor_SvLon_Selection_Period"
								, ToolTip = ""
								, ToolTipTextId = "Text_Editor_SvLon_Selection_Period_ToolTip"
								, Hidden = false
								, Nullable = false
								, DefaultValue = new PRITANEX.Shared.Items.TSString( "" )
								, MinLen = 0
								, MaxLen = 2
							}
						}

						, new SimpleClientEditorFieldDescription()
						{
							ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollSelection"
							, FieldName = "OrganizationalUnit.Id"
							, TSValueTypeName = "PRITANEX.Shared.Items.TSRef"
							, ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription() {
								
								Label = "Enhet"
								, LabelTextId = "Text_Editor_SvLon_Selection_OrganizationalUnit"
								, Nullable = true
								, Predicate = new PRITANEX.Shared.Items.PredicateCollection( new PRITANEX.Shared.Items.Relation[] { new PRITANEX.Shared.Items.Relation("OrganizationalUnit.Id", "Id") } )
								, ToolTip = "Välj vilken enhet som lön skall köras för."
								, ToolTipTextId = "Text_Editor_SvLon_Selection_OrganizationalUnit_ToolTip"
								, Uri = "LanvoTo.zalnebex.se/RubberBand/OrganisationalUnitList"
							}
						}

						, new SimpleClientEditorFieldDescription()
						{
							ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollSelection"
							, FieldName = "OnlyAttestedData"
							, TSValueTypeName = "PRITANEX.Shared.Items.TSBool"
							, ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription() {

									Label = "Endast attesterat data"
									, LabelTextId = "Text_Editor_SvLon_Selection_OnlyAttestedData"
									, ToolTip = "Inkludera endast de personer som har all data attesterad."
                                    , ToolTipTextId = "Text_Editor_SvLon_Selection_OnlyAttestedData_ToolTip"
									, Default = new PRITANEX.Shared.Items.TSBool( false )
							}
						}

						, new SimpleClientEditorFieldDescription()
						{
							ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollSelection"
							, FieldName = "IfPayrollFlagSet"
							, TSValueTypeName = "PRITANEX.Shared.Items.TSBool"
							, ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription() {

									Label = "Inkludera redan körda poster."
									, LabelTextId = "Text_Editor_SvLon_Selection_IfPayrollFlagSet"
									, ToolTip = "Inkludera även redan rapporterade gubbar."
                                    , ToolTipTextId = "Text_Editor_SvLon_Selection_IfPayrollFlagSet_ToolTip"
									, Default = new PRITANEX.Shared.Items.TSBool( false )
							}
						}
                        
						, new SimpleClientEditorFieldDescription()
						{
							ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollSelection"
							, FieldName = "SetPayrollFlag"
							, TSValueTypeName = "PRITANEX.Shared.Items.TSBool"
							, ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription() {

									Label = "Sätt flaggan som anger att lön är körd."
									, LabelTextId = "Text_Editor_SvLon_Selection_SetPayrollFlag"
									, ToolTip = "Inkludera även redan rapporterade gubbar."
                                    , ToolTipTextId = "Text_Editor_SvLon_Selection_SetPayrollFlag_ToolTip"
									, Default = new PRITANEX.Shared.Items.TSBool( false )
							}
						}

						, new SimpleClientEditorFieldDescription()
						{
							ResourceTypeName = "LanvoTo.Payroll.SvLon.SvLonPayrollSelection"
							, FieldName = "OrganizationalUnits"
							, TSValueTypeName = "PRITANEX.Shared.Items.TSItemList"
							, KeyValueList = "OrganizationalUnits"
							, GetChildValues = new GetChildValues( o =>
							{
								// Builds the child rows for the hidden OrganizationalUnits list
								// field, which the organizational unit list editor passed to
								// Create displays.
								List<object> ll = new List<object>();

								// A null list yields an empty result instead of an exception.
								if( ((SvLonPayrollSelection) o).OrganizationalUnits != null )
								{
									// The typed foreach variable casts each element, so an element
									// of another type throws InvalidCastException.
									foreach( OrganizationalUnitEntry ms in ((SvLonPayrollSelection) o).OrganizationalUnits )
									{
										// Entries are added to the new list as they are, in their
										// original order.
										ll.Add( ms );
									}
								}

								// Always a new list, so changes to it do not alter the selection's
								// collection itself.
								return ll;
							}
							)
							, ChildEditor = organizationalUnitListEditor
							, ValueDescription = new PRITANEX.Shared.Items.ReferenceValueDescription()
							{
								Hidden = true
								, Predicate = new PRITANEX.Shared.Items.PredicateCollection( new PRITANEX.Shared.Items.Relation[0] )
							}
						}

					} )
				}
			} );

			//
			//	Child editor
			//
			scea.ChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>( new PRITANEX.Shared.Items.ReferenceValueDescription[] {
			} );

			// Declares the organizational unit entries as a one-to-many detail of the selection.
			// The KeyValueList key is the same one the OrganizationalUnits field uses, and the
			// predicate is empty, so no relation is set between the two records.
			scea.DetailedChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>() {

				new PRITANEX.Shared.Items.ReferenceValueDescription()
				{
					// Read here, so the child editor must already have its ComponentUri set when
					// Create is called.
					Uri = organizationalUnitListEditor.ComponentUri
					, KeyValueList = "OrganizationalUnits"
					, One2Many = true
					, Predicate = new PRITANEX.Shared.Items.PredicateCollection( new PRITANEX.Shared.Items.Relation[0] )
				}
			};

			//
			//	Actions
			//
			scea.ActionList = new List<PRITANEX.Shared.Items.ActionDescription>( new PRITANEX.Shared.Items.ActionDescription[] 
			{
				// Run
				new PRITANEX.Shared.Items.ActionDescription()
				{
					// The Run action works on the preloaded record and sits in the Tool group. It
					// declares "Id" as a custom predicate.
					Label = "Körning"
					, LabelTextId = "Text_Editor_SvLon_Selection_CustomAction_Run"
					, ActOnPreloaded = true
					, Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Tool
					, CustomPredicates = new List<string>() { "Id" }
				},
				
				// Save
				new PRITANEX.Shared.Items.ActionDescription()
				{
					Label = "Spara"
					, LabelTextId = "Text_Editor_SvLon_Selection_Save"
					, Group = PRITANEX.Shared.Items.ActionDescription.ActionGroup.Save
					, ActOnPreloaded = true
				}

			} );
            
			// Everything configured above is packed into the item description that Create returns;
			// the SimpleClientEditor itself is not returned.
			return scea.CreateItemDescription();
		}
	}
}
