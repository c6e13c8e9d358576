/*
 * Builds the description of a form-based client editor for a terminal's base parameters, which
 * live in the TimeRBaseParameters part of a TimeRTerminalSettings object. Create fills a fresh
 * SimpleClientEditor with menu and caption texts, rights, the service calls to read and save
 * settings, field groups and actions, then converts it with CreateItemDescription. The static
 * delegates are shared by every call to Create. Reading goes through ISettingsService.GetSettings,
 * and Iterator unwraps the returned Settings into the single TimeRTerminalSettings the editor
 * shows. Adding and updating both send the edited object back wrapped in a new Settings through
 * UpdateSettings.
 */
using System;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Component.Organization.Items.Services;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
	/// <summary>
	/// Holds no instance state: every member is static, and Create is the only entry point that
	/// assembles the description from the delegates and literal field definitions below.
	/// </summary>
	public class EditorTimeRBaseParameters
	{
		/// <summary>
		/// Ignores its argument and always yields the same display name, matching the caption set
		/// in Create, so every item this editor produces shows the same name.
		/// </summary>
		static ToItemName _toItemName = (r) => { return new TSString("TimeR Basparametrar"); };

		/// <summary>
		/// Takes an item's identity from the "Name" entry of its ValueList; the same "Name" key is
		/// the target of the Relation predicates on the software reference fields further down.
		/// </summary>
		static GetIdentity _getIdentity = (i) => i.ValueList["Name"];
		/// <summary>
		/// The resource predicate is ignored: every read asks for the default organization and
		/// passes MyViewPeriod.Test, whereas the add and update builders below pass
		/// ViewPeriod.Always.
		/// </summary>
		static ServiceParametersGet _parametersGetter = resourcePredicate =>
			new object[] { OrganizationIdentifier.Default, MyViewPeriod.Test };

		/// <summary>
		/// Wraps the edited object into a new Settings whose only populated member here is
		/// TimeRTerminalSettings. Because of the as-cast, a resource of another type puts null into
		/// that member instead of throwing.
		/// </summary>
		static ServiceParametersAdd _parametersAdder = resource =>
			new object[] { OrganizationIdentifier.Default, new Settings { TimeRTerminalSettings = resource as TimeRTerminalSettings},  ViewPeriod.Always };

		/// <summary>
		/// Returns TSIdent.Null() whatever object it receives, so an added resource gets no
		/// identity derived from its contents.
		/// </summary>
		static GetIdentityFromResource _getResourceIdentity = o => TSIdent.Null();

		/// <summary>
		/// Builds the same argument shape as the add builder; the item argument is not used, so the
		/// identity of the edited item plays no part in the call.
		/// </summary>
		static ServiceParametersUpdate _parametersUpdater = (item, resource) =>
			new object[] { OrganizationIdentifier.Default, new Settings { TimeRTerminalSettings = resource as TimeRTerminalSettings}, ViewPeriod.Always };

		/// <summary>
		/// Produces the defaults for a new resource by overwriting TimeRBaseParameters on the
		/// object it is given and returning that same object, not a copy.
		/// </summary>
		static NewDefaultValues _newDefaultValues = r =>
		{
            // The delegate expects r to be a TimeRTerminalSettings; for any other type the as-cast
            // yields null and the following assignment throws a NullReferenceException.
            TimeRTerminalSettings res = r as TimeRTerminalSettings;
            // Every base parameter is reset at once from the shared defaultBaseParameters value,
            // so any values already on the object are replaced.
            res.TimeRBaseParameters = TimeRBaseParameters.defaultBaseParameters;
			// Returning the mutated input means the caller keeps working with the object it passed
			// in.
			return res;
		};

		/// <summary>
		/// Serves as the GetIterator of the read description: it turns the result of GetSettings
		/// into the sequence of resources the editor lists.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<object> Iterator(object result)
		{
			// Because this is an iterator method, the cast runs only when enumeration starts; a
			// result that is not a Settings then throws InvalidCastException, and a null result
			// throws NullReferenceException.
			var settings = ((Settings)result).TimeRTerminalSettings;
            // Exactly one element is yielded per result, even when TimeRTerminalSettings is null,
            // so the editor always sees a single resource.
            yield return settings;
		}

		/// <summary>
		/// Each call allocates a new SimpleClientEditor and new field, group and action lists, so
		/// descriptions returned from separate calls share only the static delegates.
		/// </summary>
		public static SimpleClientEditor Create()
		{
			// The editor object is only a builder here; it is filled step by step and converted at
			// the end, never returned itself.
			var simpleEditor = new SimpleClientEditor();

			// Menu and ComponentUri give the editor's place in the menu and its address; the same
			// address is reused by the "Ny" action at the end, which opens this editor again.
			simpleEditor.Menu = "Terminal/Basparametrar";
			// Uses the same host and path prefix as the reference fields' register Uris below.
			simpleEditor.ComponentUri = "LanvoTo.zalnebex.se/RubberBand/Basparametrar";

			// Caption, ToolTip and Menu are literal texts; the matching TextId properties below
			// carry the keys for their localized forms.
			simpleEditor.Caption = "TimeR Basparametrar";
			// This tooltip is the literal word ToolTip, so without a localized text for the key
			// set below that word is what would be shown.
			simpleEditor.ToolTip = "ToolTip";

			// Each TextId follows the pattern Text_Editor_TimeRBaseParameters_ plus a suffix, the
			// same scheme used for every group and field label in this editor.
			simpleEditor.MenuTextId = "Text_Editor_TimeRBaseParameters_Menu";
			simpleEditor.CaptionTextId = "Text_Editor_TimeRBaseParameters_Caption";
			simpleEditor.ToolTipTextId = "Text_Editor_TimeRBaseParameters_Caption_ToolTip";

			// Describes the item name as a string value under the key "NameX"; note that
			// GetIdentity reads the key "Name", so these are two different lookups.
			simpleEditor.DescriptionName = new StringValueDescription() { Key = "NameX" };

			// Hooks in the constant-name delegate defined at the top of the class.
			simpleEditor.ItemName = _toItemName;

			// Only one right is listed, Terminal_UpdateBaseParameters.
			simpleEditor.RightsAttributes = new RightsAttribute[] { RightsAttribute.Terminal_UpdateBaseParameters };
			// The identity delegate set here is for items; the add description below has its own
			// resource identity delegate.
			simpleEditor.GetIdentity = _getIdentity;

			// A single read description; its Parameters delegate supplies the organization and
			// view-period arguments for GetSettings, and Iterator unwraps the answer.
			simpleEditor.ServiceGets = new ServiceDescriptionGet[] {
				new ServiceDescriptionGet() {
					// The interface type and method name are given as a Type and a string, so a
					// rename of GetSettings on ISettingsService is not caught at compile time
					// here.
					Interface = typeof(ISettingsService),
					Parameters = _parametersGetter,
					MethodName = "GetSettings",
					GetIterator = Iterator
				},
			};
			// Adding a resource does not use a separate create method: it calls UpdateSettings
			// with a freshly built Settings, like the update description.
			simpleEditor.ServiceDescriptionAdd = new ServiceDescriptionAdd
			{
				Interface = typeof(ISettingsService),
				MethodName = "UpdateSettings",
				Parameters = _parametersAdder,
				GetIdentity = _getResourceIdentity
			};

			// Update has no GetIdentity of its own; only the add description sets one.
			simpleEditor.ServiceDescriptionUpdate = new ServiceDescriptionUpdate
			{
				Interface = typeof(ISettingsService),
				MethodName = "UpdateSettings",
				Parameters = _parametersUpdater
			};

			// Names the edited type as a full type name string; every field description below
			// repeats the same string in its own ResourceTypeName.
			simpleEditor.ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings";
			// Hooks in the delegate that resets TimeRBaseParameters to its defaults for a new
			// resource.
			simpleEditor.NewDefaultValues = _newDefaultValues;

			// The groups appear in list order, all with Collapsed set to false. Each field names a
			// dotted path under TimeRBaseParameters, its value type as a string, and a value
			// description with label, bounds and default.
			simpleEditor.FieldGroupList = new System.Collections.Generic.List<SimpleClientEditorFieldGroup>
			{
				new SimpleClientEditorFieldGroup
				{
					// The general group mixes flags, numeric limits, an enum, hidden entries and
					// the schedule fields. The Int32 entries carry Min and Max, for example
					// CardTrack accepts 1 to 3 with default 2 and EmployeeNumberLength accepts 2
					// to 11 with default 10.
					GroupName = "Allmänna parametrar",
					ToolTip = "",
					GroupNameTextId = "Text_Editor_TimeRBaseParameters_GeneralParams_GroupName",
					ToolTipTextId = "Text_Editor_TimeRBaseParameters_GeneralParams_GroupName_ToolTip",
					Collapsed = false,
					FieldList = new System.Collections.Generic.List<SimpleClientEditorFieldDescription>
					{
						new SimpleClientEditorFieldDescription
						{
							// The flag fields use TSBool with Nullable false; only WorkSysActive
							// is also marked IsReadonly, and CardNumberDefault is the only one
							// here whose default is true. Further down, Language accepts 0x0000 to
							// 0xFFFF, that is 0 to 65535, which holds each code listed in its
							// label, with the first of them, 1053, as default. CheckRegInterval is
							// an Int32 limited to 0 and 1 with default 0. The visible UpdateHour
							// and UpdateMinute entries allow 0 to 23 and 0 to 59, with defaults 1
							// and 30. ProximityReaderModel fills Values and ValueIdentifiers from
							// the same enum type and points FieldName_IsSpecified at a separate
							// Specified member.
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.CostCenter",
							TSValueTypeName = "M3.Shared.Items.TSBool",
                            ValueDescription = new BoolValueDescription
							{
                                ToolTip = "Stöds ej i denna version.Anger om kostnadsställesystemet är aktivt.",
								Label = "Kostnadsställesystemet",
								Hidden = false,
								Nullable = false,
                                Default = new TSBool(false),
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CostCenter",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CostCenter_ToolTip"
							}
						},
                        new SimpleClientEditorFieldDescription
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
                            FieldName = "TimeRBaseParameters.WorkSysActive",
                            TSValueTypeName = "M3.Shared.Items.TSBool",
                            IsReadonly = true,
                            ValueDescription = new BoolValueDescription
                            {
                                ToolTip = "Stöds ej i denna version.Anger om projektsystemet är aktivt.",
                                Label = "Projektsystemet",
                                Hidden = false,
                                Nullable = false,
                                Default = new TSBool(false),
                                LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_WorkSysActive",
                                ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_WorkSysActive_ToolTip"
                            }
                        },
                        new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.MemoActive",
							TSValueTypeName = "M3.Shared.Items.TSBool",
                            ValueDescription = new BoolValueDescription
							{
                                ToolTip = "Stöds ej i denna version.Anger om möjligheten att skicka meddelanden till terminalen är aktivt.",
								Label = "Meddelandesystemet",
								Hidden = false,
								Nullable = false,
                                Default = new TSBool(false),
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_MemoActive",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_MemoActive_ToolTip"
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.CardNumberDefault",
							TSValueTypeName = "M3.Shared.Items.TSBool",
							ValueDescription = new BoolValueDescription
							{
								ToolTip = "Anger om kortnummer eller anställningsnummer skall vara det förvalda alternativet vid manuell identifiering.",
								Label = "Kortnummer default",
								Hidden = false,
								Nullable = false,
								Default = new TSBool(true),
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CardNumberDefault",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CardNumberDefault_ToolTip"
							}
						},
                        new SimpleClientEditorFieldDescription
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
                            FieldName = "TimeRBaseParameters.CardTrack",
                            TSValueTypeName = "M3.Shared.Items.TSInt32",
                            ValueDescription = new Int32ValueDescription
                            {
                                ToolTip = "Ange vilket spår som skall läsas på magnetkortet.\r\nGiltiga värden är: 1,2,3",
                                Label = "Spårnummer",
                                Hidden = false,
                                Nullable = false,
                                Default = 2,
								Min = 1,
								Max = 3,
                                LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CardTrack",
                                ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CardTrack_ToolTip"
                            }
                        },
                        new SimpleClientEditorFieldDescription
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
                            FieldName = "TimeRBaseParameters.EmployeeNumberLength",
                            TSValueTypeName = "M3.Shared.Items.TSInt32",
                            ValueDescription = new Int32ValueDescription
                            {
                                Label = "Längd anställningsnummer",
                                ToolTip = "Ange längden på anställningsnumret som terminalen använder.",
                                Hidden = false,
                                Nullable = false,
                                Default = 10,
                                Min = 2,
								Max = 11,
                                LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_EmployeeNumberLength",
                                ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_EmployeeNumberLength_ToolTip"
                            }
                        },
                        new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.ProximityReaderModel",
							FieldName_IsSpecified = "TimeRBaseParameters.ProximityReaderModelSpecified",
							TSValueTypeName = "M3.Shared.Items.TSEnum",
                            ValueDescription = new EnumValueDescription
							{
                                ToolTip = "Ange vilken proximity-läsare som är ansluten.",
								Label = "Beröringsfriläsare",
                                Values = new System.Collections.Generic.List<string>(LocalizedEnum.GetNames(typeof(ProximityReaderModels))),
                                ValueIdentifiers = new System.Collections.Generic.List<string>(LocalizedEnum.GetIdentifiers(typeof(ProximityReaderModels))),
                                LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_ProximityReaderModel",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_ProximityReaderModel_ToolTip"
							}
						},
                        new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.UpdateHour",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
                            ValueDescription = new Int32ValueDescription
							{
                                Hidden = true,						
							}
						},
                        new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.UpdateMinute",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
                            ValueDescription = new Int32ValueDescription
							{
                                Hidden = true,						
							}
						},
                        new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.Language",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
                            ValueDescription = new Int32ValueDescription
							{
                                Label = "Språkkod (1053 - svenska, 2057 - engelska, 1030 - danska, 1044 - bokmål och 2068 - nynorsk)",
                                ToolTip = "",
                                Hidden = false,
                                Nullable = false,
                                Default = 1053,
                                Min = 0x0000,
								Max = 0xFFFF,
                                LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_Language",
                                ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_Language_ToolTip"
							}
						},			
                        new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.DatabaseGUID",
							TSValueTypeName = "M3.Shared.Items.TSString",
                            ValueDescription = new StringValueDescription
							{
								ToolTip = "Ange databas guiden.",
								Label = "Databas guid",
								DefaultValue = "defaultValue",
								MaxLen = 4000,
								MinLen = 0,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_DatabaseGUID",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_DatabaseGUID_ToolTip"
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.CheckRegInterval",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Kontrollera om stämpling är i fasttidsintervall",
								ToolTip = 
@"Funktionen kontrollera om stämpling sker i
  fasttidsintervall aktiveras genom att sätta
  fältet till 1. För att deaktivera funktionen
  sätts fältets värde till 0.",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0,
								Max = 1,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CheckRegInterval",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CheckRegInterval_ToolTip"
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.UpdateHour",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Timer synkronisering timme",
								ToolTip = "Den timme på dygnet som timer ska synkroniseras",
								Hidden = false,
								Nullable = false,
                                Default = 1,
                                Min = 0,
                                Max = 23,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_UpdateHour",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_UpdateHour_ToolTip"
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.UpdateMinute",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Timer synkronisering minut",
								ToolTip = "Den minut på dygnet som timer ska synkroniseras",
								Hidden = false,
								Nullable = false,
                                Default = 30,
                                Min = 0,
                                Max = 59,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_UpdateMinute",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_UpdateMinute_ToolTip"
							}
						}
                    }
				},
				new SimpleClientEditorFieldGroup
				{
					GroupName = "Terminalmjukvara Applikation",
					ToolTip = "",
					GroupNameTextId = "Text_Editor_TimeRBaseParameters_TimeRAppSoftware_GroupName",
					ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRAppSoftware_GroupName_ToolTip",
					Collapsed = false,
					FieldList = new System.Collections.Generic.List<SimpleClientEditorFieldDescription>
					{
						new SimpleClientEditorFieldDescription
						{
							// Both application references look up the same register Uri. The
							// predicate relates the field's path to the register's "Name", and
							// Nullable true lets the reference stay empty.
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.PrimaryApplicationName",
							TSValueTypeName = "M3.Shared.Items.TSRef",
							ValueDescription = new ReferenceValueDescription
							{
								Label = "Primär version",
								Predicate = new PredicateCollection(
									new Relation("TimeRBaseParameters.PrimaryApplicationName", "Name")
								),
								ToolTip = "Anger applikationsversionen som terminalen starta med",
								Nullable = true,
								Uri = "LanvoTo.zalnebex.se/RubberBand/TimeRAppSoftwareRegister",
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_PrimaryApplicationName",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_PrimaryApplicationName_ToolTip"
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.SecondaryApplicationName",
							TSValueTypeName = "M3.Shared.Items.TSRef",
							ValueDescription = new ReferenceValueDescription
							{
								Label = "Sekundär version",
								Predicate = new PredicateCollection(
									new Relation("TimeRBaseParameters.SecondaryApplicationName", "Name")
								),
								ToolTip = "Anger terminalens alternativa applikationsversion",
								Nullable = true,
								Uri = "LanvoTo.zalnebex.se/RubberBand/TimeRAppSoftwareRegister",
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_SecondaryApplicationName",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_SecondaryApplicationName_ToolTip"
							}
						}
					}
				},
				new SimpleClientEditorFieldGroup
				{
					GroupName = "Terminalmjukvara OS",
					ToolTip = "",
					GroupNameTextId = "Text_Editor_TimeRBaseParameters_TimeROsSoftware_GroupName",
					ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeROsSoftware_GroupName_ToolTip",
					Collapsed = false,
					FieldList = new System.Collections.Generic.List<SimpleClientEditorFieldDescription>
					{
						new SimpleClientEditorFieldDescription
						{
							// Same pattern as the application group but against the OS register
							// list; primary and secondary both point to that one list.
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.PrimaryOperatingSystemName",
							TSValueTypeName = "M3.Shared.Items.TSRef",
							ValueDescription = new ReferenceValueDescription
							{
								Label = "Primär version",
								Predicate = new PredicateCollection(
									new Relation("TimeRBaseParameters.PrimaryOperatingSystemName", "Name")
								),
								ToolTip = "Anger os-versionen som terminalen startar med",
								Nullable = true,
								Uri = "LanvoTo.zalnebex.se/RubberBand/TimeROsSoftwareRegisterList",
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_PrimaryOperatingSystemName",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_PrimaryOperatingSystemName_ToolTip"
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.SecondaryOperatingSystemName",
							TSValueTypeName = "M3.Shared.Items.TSRef",
							ValueDescription = new ReferenceValueDescription
							{
								Label = "Sekundär version",
								Predicate = new PredicateCollection(
									new Relation("TimeRBaseParameters.SecondaryOperatingSystemName", "Name")
								),
								ToolTip = "Anger terminalens alternativa os-version",
								Nullable = true,
								Uri = "LanvoTo.zalnebex.se/RubberBand/TimeROsSoftwareRegisterList",
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_SecondaryOperatingSystemName",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_SecondaryOperatingSystemName_ToolTip"
							}
						}
					}
				},
				new SimpleClientEditorFieldGroup
				{
					GroupName = "Firmakod",
					ToolTip = "Firma",
					GroupNameTextId = "Text_Editor_TimeRBaseParameters_CompanyCode_GroupName",
					ToolTipTextId = "Text_Editor_TimeRBaseParameters_CompanyCode_GroupName_ToolTip",
					Collapsed = false,
					FieldList = new System.Collections.Generic.List<SimpleClientEditorFieldDescription>
					{
						new SimpleClientEditorFieldDescription
						{
							// The code is a nullable string of at most 4000 characters; the Start
							// and Length fields beside it are each bounded to 0..0x14, that is 0
							// to 20, and both default to 0.
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.CompanyCode",
							TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription = new StringValueDescription
							{
								ToolTip = "Ange firmakoden",
								Label = "Kod",
								Hidden = false,
								Nullable = true,
								DefaultValue = "defaultValue",
								MaxLen = 4000,
								MinLen = 0,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CompanyCode",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CompanyCode_ToolTip"
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.FirmField.Start",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Start",
								ToolTip = "Ange startpositionen för firmakoden",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x14,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_FirmField_Start",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_FirmField_Start_ToolTip"
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.FirmField.Length",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Längd",
								ToolTip = "Ange längden på firmakoden",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x14,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_FirmField_Length",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_FirmField_Length_ToolTip"
							}
						}
					}
				},
				new SimpleClientEditorFieldGroup
				{
					GroupName = "Branch",
					ToolTip = "Branch",
					GroupNameTextId = "Text_Editor_TimeRBaseParameters_BranchCode_GroupName",
					ToolTipTextId = "Text_Editor_TimeRBaseParameters_BranchCode_GroupName_ToolTip",
					Collapsed = false,
					FieldList = new System.Collections.Generic.List<SimpleClientEditorFieldDescription>
					{
						new SimpleClientEditorFieldDescription
						{
							// Mirrors the company code group: a nullable code string plus Start
							// and Length each in 0..20. The bounds apply field by field, so for
							// example Start 15 with Length 20 passes both checks here.
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.BranchCode",
							TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription = new StringValueDescription
							{
								ToolTip = "toolTip",
								Label = "Kod",
								Hidden = false,
								Nullable = true,
								DefaultValue = "defaultValue",
								MaxLen = 4000,
								MinLen = 0,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_BranchCode",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_BranchCode_ToolTip"
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.BranchField.Start",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Start",
								ToolTip = "Ange startpositionen för branchkoden",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x14,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_BranchField_Start",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_BranchField_Start_ToolTip"
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.BranchField.Length",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Längd",
								ToolTip = "Ange längden på branchkoden",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x14,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_BranchField_Length",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_BranchField_Length_ToolTip"
							}
						}
					}
				},
				new SimpleClientEditorFieldGroup
				{
					GroupName = "Kortnummer",
					ToolTip = "Kortnummer",
					GroupNameTextId = "Text_Editor_TimeRBaseParameters_CardNumber_GroupName",
					ToolTipTextId = "Text_Editor_TimeRBaseParameters_CardNumber_GroupName_ToolTip",
					Collapsed = false,
					FieldList = new System.Collections.Generic.List<SimpleClientEditorFieldDescription>
					{
						new SimpleClientEditorFieldDescription
						{
							// The card number group has only Start and Length, again each 0..20
							// with default 0, and no code string of its own.
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.CardNumberField.Start",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Start",
								ToolTip = "Ange startpositionen för kortnumret.",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x14,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CardNumberField_Start",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CardNumberField_Start_ToolTip"
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.CardNumberField.Length",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Längd",
								ToolTip = "Ange längden på kortnumret.",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x14,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CardNumberField_Length",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_CardNumberField_Length_ToolTip"
							}
						}
					}
				},
				new SimpleClientEditorFieldGroup
				{
					GroupName = "Versionsnummer",
					ToolTip = "Versionsnummer",
					GroupNameTextId = "Text_Editor_TimeRBaseParameters_Version_GroupName",
					ToolTipTextId = "Text_Editor_TimeRBaseParameters_Version_GroupName_ToolTip",
					Collapsed = false,
					FieldList = new System.Collections.Generic.List<SimpleClientEditorFieldDescription>
					{
						new SimpleClientEditorFieldDescription
						{
							// Version number positions follow the same Start and Length pattern,
							// each 0..20 with default 0.
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.VersionField.Start",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Start",
								ToolTip = "Ange startpositionen för versionsnumret.",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x14,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_VersionField_Start",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_VersionField_Start_ToolTip"
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.VersionField.Length",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Längd",
								ToolTip = "Ange längden på versionsnumret.",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x14,
								LabelTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_VersionField_Length",
								ToolTipTextId = "Text_Editor_TimeRBaseParameters_TimeRBaseParameters_VersionField_Length_ToolTip"
							}
						}
					}
				},
				new SimpleClientEditorFieldGroup
				{
					GroupName = "Inställningar för projektinmatning",
					ToolTip = "",
					Collapsed = false,
					FieldList = new System.Collections.Generic.List<SimpleClientEditorFieldDescription>
					{
						new SimpleClientEditorFieldDescription
						{
							// Holds the project entry texts and lengths for up to five levels.
							// Level 1 length allows 0..0x0F, that is 0 to 15, while levels 2 to 5
							// allow 0..8. The two unit length fields allow 0..5. All length
							// defaults are 0, and the text fields are nullable strings of up to
							// 4000 characters.
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.WorkSysParameters.SelectionName",
							TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription = new StringValueDescription
							{
								ToolTip = "Anger namnet som visas på den knapp som man väljer projektsystemet med i TimeR.",
								Label = "Namn",
								Hidden = false,
								Nullable = true,
								DefaultValue = "defaultValue",
								MaxLen = 4000,
								MinLen = 0
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.WorkSysParameters.RegistrationName",
							TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription = new StringValueDescription
							{
								ToolTip = "Anger namnet som visas på den knapp som man väljer för att registrera att man börjar jobba med ny aktivitet.",
								Label = "Namn för att registrera",
								Hidden = false,
								Nullable = true,
								DefaultValue = "defaultValue",
								MaxLen = 4000,
								MinLen = 0
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.WorkSysParameters.WorkSys1Name",
							TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription = new StringValueDescription
							{
								ToolTip = "Anger ledtexten som visas då terminalkoden för nivå 1 skall matas in.",
								Label = "Ledtext nivå 1",
								Hidden = false,
								Nullable = true,
								DefaultValue = "defaultValue",
								MaxLen = 4000,
								MinLen = 0
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.WorkSysParameters.WorkSys1Len",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Antal tecken i terminalkoden för nivå 1",
								ToolTip = "Anger antalet tecken i terminalkoden för nivå 1.",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x0F
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.WorkSysParameters.WorkSys2Name",
							TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription = new StringValueDescription
							{
								ToolTip = "Anger ledtexten som visas då terminalkoden för nivå 2 skall matas in.",
								Label = "Ledtext nivå 2",
								Hidden = false,
								Nullable = true,
								DefaultValue = "defaultValue",
								MaxLen = 4000,
								MinLen = 0
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.WorkSysParameters.WorkSys2Len",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Antal tecken i terminalkoden för nivå 2",
								ToolTip = "Anger antalet tecken i terminalkoden för nivå 2.",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x08
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.WorkSysParameters.WorkSys3Name",
							TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription = new StringValueDescription
							{
								ToolTip = "Anger ledtexten som visas då terminalkoden för nivå 3 skall matas in.",
								Label = "Ledtext nivå 3",
								Hidden = false,
								Nullable = true,
								DefaultValue = "defaultValue",
								MaxLen = 4000,
								MinLen = 0
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.WorkSysParameters.WorkSys3Len",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Antal tecken i terminalkoden för nivå 3",
								ToolTip = "Anger antalet tecken i terminalkoden för nivå 3.",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x08
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.WorkSysParameters.WorkSys4Name",
							TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription = new StringValueDescription
							{
								ToolTip = "Anger ledtexten som visas då terminalkoden för nivå 4 skall matas in.",
								Label = "Ledtext nivå 4",
								Hidden = false,
								Nullable = true,
								DefaultValue = "defaultValue",
								MaxLen = 4000,
								MinLen = 0
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.WorkSysParameters.WorkSys4Len",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Antal tecken i terminalkoden för nivå 4",
								ToolTip = "Anger antalet tecken i terminalkoden för nivå 4.",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x08
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.WorkSysParameters.WorkSys5Name",
							TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription = new StringValueDescription
							{
								ToolTip = "Anger ledtexten som visas då terminalkoden för nivå 5 skall matas in.",
								Label = "Ledtext nivå 5",
								Hidden = false,
								Nullable = true,
								DefaultValue = "defaultValue",
								MaxLen = 4000,
								MinLen = 0
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.WorkSysParameters.WorkSys5Len",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Antal tecken i terminalkoden för nivå 5",
								ToolTip = "Anger antalet tecken i terminalkoden för nivå 5.",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x08
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.UnitLenghtText",
							TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription = new StringValueDescription
							{
								ToolTip = "Anger ledtexten som visas för Antal 1.",
								Label = "Ledtext Antal 1",
								Hidden = false,
								Nullable = true,
								DefaultValue = "defaultValue",
								MaxLen = 4000,
								MinLen = 0
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.SecondUnitLenghtText",
							TSValueTypeName = "M3.Shared.Items.TSString",
							ValueDescription = new StringValueDescription
							{
								ToolTip = "Anger ledtexten som visas för Antal 2.",
								Label = "Ledtext Antal 2",
								Hidden = false,
								Nullable = true,
								DefaultValue = "defaultValue",
								MaxLen = 4000,
								MinLen = 0
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.UnitLenght",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Antal tecken för Antal 1 registrering",
								ToolTip = "Anger antalet tecken för Antalsregistrering.",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x05
							}
						},
						new SimpleClientEditorFieldDescription
						{
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.SecondUnitLenght",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Antal tecken för Antal 2 registrering",
								ToolTip = "Anger antalet tecken för Antalsregistrering.",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x05
							}
						}
					}
				},
				new SimpleClientEditorFieldGroup
				{
					GroupName = "Inställningar för inmatning av kostnadsställe",
					ToolTip = "",
					Collapsed = false,
					FieldList = new System.Collections.Generic.List<SimpleClientEditorFieldDescription>
					{
						new SimpleClientEditorFieldDescription
						{
							// A single cost center code length, limited to 0..8 with default 0,
							// which is the same limit as project levels 2 to 5.
							ResourceTypeName = "LanvoTo.WebTime.Bocif.TimeRTerminalSettings",
							FieldName = "TimeRBaseParameters.CostLength",
							TSValueTypeName = "M3.Shared.Items.TSInt32",
							ValueDescription = new Int32ValueDescription
							{
								Label = "Längd på koden för kostnadsställe",
								ToolTip = "Anger antalet tecken på terminalkoden för kostandsställe.",
								Hidden = false,
								Nullable = false,
								Default = 0,
								Min = 0x00,
								Max = 0x08
							}
						}
					}
				}
			};

			// Empty lists rather than null are assigned, so this editor declares no child editors,
			// plain or detailed.
			simpleEditor.ChildEditors = new System.Collections.Generic.List<ReferenceValueDescription>();

			simpleEditor.DetailedChildEditors = new System.Collections.Generic.List<ReferenceValueDescription>();

			// Three actions, each in a different ActionGroup: "Spara" in After, "Ny" in Before and
			// "Ångra" in Other, with text ids for localizing their labels.
			simpleEditor.ActionList = new System.Collections.Generic.List<PRITANEX.Shared.Items.ActionDescription>
			{
				new PRITANEX.Shared.Items.ActionDescription
				{
					// The save action carries no service or relation data of its own, so saving
					// relies on the add and update descriptions set earlier.
					Label = "Spara",
					LabelTextId = "Text_Editor_TimeRBaseParameters_Save",
					Group = ActionDescription.ActionGroup.After
				},
				new PRITANEX.Shared.Items.ActionDescription
				{
					Label = "Ny",
					LabelTextId = "Text_Editor_TimeRBaseParameters_New",
					Group = ActionDescription.ActionGroup.Before,
					ConstructionRelations = new System.Collections.Generic.List<ConstructionRelation>
					{
						new ConstructionRelation
						{
							// Points back at this editor's own ComponentUri, and the empty
							// ListRelations copies no values from a selected item into the new
							// one.
							Uri = "LanvoTo.zalnebex.se/RubberBand/Basparametrar",
							ListRelations = new System.Collections.Generic.List<Relation>()
						}
					}
				},
				new PRITANEX.Shared.Items.ActionDescription
				{
					Label = "Ångra",
					LabelTextId = "Text_Editor_TimeRBaseParameters_Reload",
					Group = ActionDescription.ActionGroup.Other
				}
			};

			// The builder is discarded after conversion; callers receive only the description that
			// CreateItemDescription produces from the state set above.
			return simpleEditor.CreateItemDescription();
		}
	}
}
