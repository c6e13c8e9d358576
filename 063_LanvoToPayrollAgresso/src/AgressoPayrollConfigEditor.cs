/*
 * Builds the settings editor for AgressoPayrollConfig. Create registers the config type and fills
 * a SimpleClientEditor with captions, one field group and a save action. It then returns what
 * CreateItemDescription produces from that editor. Two static delegates and one instance method
 * are plugged into the editor: ToItemName names each edited item, NewDefaultValues supplies
 * defaults, and UpgradeUserSelection turns older serialized data into AgressoPayrollOptions. The
 * field group holds a hidden integer identity and two hidden internal-file settings. For each of
 * the time, absence and schedule files it also holds a visible publish directory, a file name, an
 * overwrite flag and a date-stamp flag.
 */
namespace LanvoTo.Payroll.Agresso {
	using System;
	using System.Collections.Generic;

	using MSI=PRITANEX.Shared.Items;

	using TSIRR=LanvoTo.Items.Rubberband;

	using TSBocif = LanvoTo.WebTime.Bocif;

	/// <summary>
	/// Editor för lönekomponentens filinställningar.
	/// </summary>
	public class AgressoPayrollConfigEditor {
			
		/// <summary>
		/// Returnerar / skapar namn på item som redigeras.
		/// </summary>
		private static TSIRR.ToItemName ToItemName =
			delegate(object obj)  {
				// The argument is ignored, so every edited item gets the same name, and a new
				// TSString is built on each call.
				return new MSI.TSString("Parametrar");
			};
		
		/// <summary>
		/// Returnerar defaultvärden när indata saknas.
		/// </summary>
		private static TSIRR.NewDefaultValues NewDefaultValues =
			delegate(object input) {
				// Defaults are produced only when there is no input at all; a null input returns
				// AgressoPayrollConfig.Default.
				if(input == null) {
					return AgressoPayrollConfig.Default;	
				}
				// Any non-null input throws ArgumentException, so this delegate cannot be used to
				// fill gaps in existing data.
				throw new ArgumentException();
			};

		/// <summary>
		/// The class holds no instance state; everything the editor needs is built inside Create.
		/// </summary>
		public AgressoPayrollConfigEditor() {
		}

		/// <summary>
		/// Uppgradera från serialiserat som enbart innehåller användarval till serialiserat med både konfiguration och 
		/// användarval mm.
		/// </summary>
		private object UpgradeUserSelection(TSIRR.SimpleClientEditor editor, string s) {
			// Formats are tried newest first: the current AgressoPayrollOptions, then the older
			// PayrollBaseOptions. An exception from one attempt is swallowed and the next attempt
			// runs, so the order decides which format wins when a string could be read both ways.
			try {
				// If this call returns without throwing, its result is returned as is, even when
				// it is null, and the older format is not tried.
				return editor.DeSerialize<AgressoPayrollOptions>(s);
			} catch(Exception) {
			}
			try {
				// Older data holds only base options. Its Config and UserSelection are wrapped
				// into the Agresso types with empty strings for the two leading constructor
				// arguments, and InstanceName is copied over. If this call returns null, reading
				// o.Config throws, the exception is caught below, and the method ends with null.
				var o = editor.DeSerialize<LanvoTo.Payroll.Base.PayrollBaseOptions>(s);
				AgressoPayrollOptions r = new AgressoPayrollOptions() {
					Config = new AgressoPayrollConfig("","",o.Config),
					InstanceName = o.InstanceName,
					UserSelection = new AgressoPayrollSelection("", "", o.UserSelection)
				};
				return r;
			} catch(Exception) {
			}
			// Null means neither format could be read; no exception reaches the caller.
			return null;
		}
	
		/// <summary>
		/// Every property is set on ret before CreateItemDescription is called, and the result of
		/// that call, not ret itself, is what the caller receives.
		/// </summary>
		public TSIRR.SimpleClientEditor Create(string uri) {
			// The config type is registered on every call to Create, before the editor refers to
			// it through ResourceTypeName and the field descriptions.
			TSIRR.RegistrateExtraTypes.Registrate(new Type[] {
													  typeof(AgressoPayrollConfig)
												  });
			
			// ResourceTypeName ties the editor to AgressoPayrollConfig, and each visible text is
			// paired with a text id. TryUpgradeDeserialize points at an instance method, so the
			// editor keeps a reference to this AgressoPayrollConfigEditor. NewDefaultValues only
			// accepts null input and throws on anything else.
			TSIRR.SimpleClientEditor ret = new TSIRR.SimpleClientEditor() {
				ComponentUri = uri,
				Caption = "Löneöverföring Parametrar", 
				CaptionTextId = "Text_Editor_Config_Caption",
				ToolTip = "Parametrar", 
				ToolTipTextId = "Text_Editor_Config_ToolTip",
				DescriptionName = new MSI.StringValueDescription() {
					Key = "NameX"
				},
				ItemName = ToItemName,			
				ResourceTypeName = typeof(AgressoPayrollConfig).FullName,
				
				//Uppgradera från serialiserad data som enbart innehåller användarval till data som innehåller både inställningar
				//och användarval.
				TryUpgradeDeserialize = UpgradeUserSelection,
				//Default bara då newInData == null 
				NewDefaultValues = NewDefaultValues
			};
			// The single group opens expanded. Every field repeats AgressoPayrollConfig as its
			// ResourceTypeName and names its value with a plain string, so the compiler does not
			// check FieldName against any member. A renamed or misspelled name is not caught when
			// the code is built.
			ret.FieldGroupList = new System.Collections.Generic.List<TSIRR.SimpleClientEditorFieldGroup> {
					new TSIRR.SimpleClientEditorFieldGroup() {
						// The group name and its tooltip text id apply to all the file settings
						// below; the group tooltip text itself is empty.
						GroupName="Kataloger och filnamn", 
						GroupNameTextId="Text_Editor_Config_GroupName",
						ToolTip="", 
						ToolTipTextId="Text_Editor_Config_GroupName_ToolTip",
						Collapsed = false,
						FieldList = new System.Collections.Generic.List<TSIRR.SimpleClientEditorFieldDescription>{

							new TSIRR.SimpleClientEditorFieldDescription {
								// dummyId is a hidden Int32 and the only field with IsIdentity set
								// to true. The two WebTime string fields after it are hidden and
								// non-nullable, while the six publish paths and file names are
								// visible and nullable. All eight string fields accept 0 to 4000
								// characters and default to the literal "defaultValue". All six
								// overwrite and date-stamp flags default to false.
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName,
								FieldName = "dummyId",
								TSValueTypeName = typeof(PRITANEX.Shared.Items.TSInt32).FullName,
								ValueDescription = new PRITANEX.Shared.Items.Int32ValueDescription() {
									Hidden = true,
									IsIdentity = true
								}
							},
							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName, 
								FieldName="WebTimeRelativePath", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSString).FullName,
								ValueDescription = new MSI.StringValueDescription() {
									IsIdentity=false,
									ToolTip="toolTip", 
									ToolTipTextId="Text_Editor_Config_WebTimeRelativePath_ToolTip",
									Label="Relativkatalog intern fil", 
									LabelTextId="Text_Editor_Config_WebTimeRelativePath",
									Hidden=true,
									Nullable=false,
									DefaultValue=new PRITANEX.Shared.Items.TSString ("defaultValue"), MinLen=0, MaxLen=4000
								}
							},
							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName, 
								FieldName="WebTimeFileNamePrefix", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSString).FullName,
								ValueDescription=new MSI.StringValueDescription() {
									Label="Filnamnsprefix intern fil", 
									LabelTextId="Text_Editor_Config_WebTimeFileNamePrefix",
									ToolTip="toolTip", 
									ToolTipTextId="Text_Editor_Config_WebTimeFileNamePrefix_ToolTip",
									Hidden=true,
									Nullable=false,
									DefaultValue=new PRITANEX.Shared.Items.TSString ("defaultValue"), MinLen=0, MaxLen=4000
								}
							},
							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName, 
								FieldName="PublishPath", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSString).FullName,
								ValueDescription = new MSI.StringValueDescription() {
									IsIdentity=false,
									ToolTip="toolTip", 
									ToolTipTextId="Text_Editor_Config_PublishPath_ToolTip",
									Label="Publiceringskatalog tidfil", 
									LabelTextId="Text_Editor_Config_PublishPath",
									Hidden=false,
									Nullable=true,
									DefaultValue=new PRITANEX.Shared.Items.TSString ("defaultValue"), MinLen=0, MaxLen=4000
								}
							},
							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName, 
								FieldName="PublishFileName", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSString).FullName,
								ValueDescription=new MSI.StringValueDescription() {
									Label="Filnamn på publicerad tidfil", 
									LabelTextId="Text_Editor_Config_PublishFileName",
									ToolTip="toolTip", 
									ToolTipTextId="Text_Editor_Config_PublishFileName_ToolTip",
									Hidden=false,
									Nullable=true,
									DefaultValue=new PRITANEX.Shared.Items.TSString ("defaultValue"), MinLen=0, MaxLen=4000
								}
							},
							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName,  
								FieldName="OverwriteSalaryFile", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSBool).FullName,
								ValueDescription=new MSI.BoolValueDescription() {
									Label="Skriv över tidfilen om den finns", 
									LabelTextId="Text_Editor_Config_OverwriteSalaryFile",
									ToolTip="", 
									ToolTipTextId="Text_Editor_Config_OverwriteSalaryFile_ToolTip",
									Default=new PRITANEX.Shared.Items.TSBool(false)
								}
							},
							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName, 
								FieldName="DecorateSalaryFile", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSBool).FullName,
								ValueDescription=new MSI.BoolValueDescription() {
									Label="Inkludera datum och tid i filnamnet för lönefilen. Datum och tid läggs in före filändelsen.", 
									LabelTextId="Text_Editor_Config_DecorateSalaryFile",
									ToolTip="", 
									ToolTipTextId="Text_Editor_Config_DecorateSalaryFile_ToolTip",
									Default=new PRITANEX.Shared.Items.TSBool(false)
								}
							},

							
							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName, 
								FieldName="PublishPathAbsence", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSString).FullName,
								ValueDescription = new MSI.StringValueDescription() {
									IsIdentity=false,
									ToolTip="toolTip", 
									ToolTipTextId="Text_Editor_Config_PublishPathAbsence_ToolTip",
									Label="Publiceringskatalog frånvarofil", 
									LabelTextId="Text_Editor_Config_PublishPathAbsence",
									Hidden=false,
									Nullable=true,
									DefaultValue=new PRITANEX.Shared.Items.TSString ("defaultValue"), MinLen=0, MaxLen=4000
								}
							},
							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName, 
								FieldName="PublishFileNameAbsence", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSString).FullName,
								ValueDescription=new MSI.StringValueDescription() {
									Label="Filnamn på publicerad frånvarofil", 
									LabelTextId="Text_Editor_Config_PublishFileNameAbsence",
									ToolTip="toolTip", 
									ToolTipTextId="Text_Editor_Config_PublishFileNameAbsence_ToolTip",
									Hidden=false,
									Nullable=true,
									DefaultValue=new PRITANEX.Shared.Items.TSString ("defaultValue"), MinLen=0, MaxLen=4000
								}
							},
							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName,  
								FieldName="OverwriteAbsenceFile", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSBool).FullName,
								ValueDescription=new MSI.BoolValueDescription() {
									Label="Skriv över frånvarofilen om den finns", 
									LabelTextId="Text_Editor_Config_OverwriteAbsenceFile",
									ToolTip="", 
									ToolTipTextId="Text_Editor_Config_OverwriteAbsenceFile_ToolTip",
									Default=new PRITANEX.Shared.Items.TSBool(false)
								}
							},
							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName, 
								FieldName="DecorateAbsenceFile", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSBool).FullName,
								ValueDescription=new MSI.BoolValueDescription() {
									Label="Inkludera datum och tid i filnamnet för frånvarofilen. Datum och tid läggs in före filändelsen.", 
									LabelTextId="Text_Editor_Config_DecorateAbsenceFile",
									ToolTip="", 
									ToolTipTextId="Text_Editor_Config_DecorateAbsenceFile_ToolTip",
									Default=new PRITANEX.Shared.Items.TSBool(false)
								}
							},

							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName, 
								FieldName="PublishPathSchedule", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSString).FullName,
								ValueDescription = new MSI.StringValueDescription() {
									IsIdentity=false,
									ToolTip="toolTip", 
									ToolTipTextId="Text_Editor_Config_PublishPathSchedule_ToolTip",
									Label="Publiceringskatalog schemafil", 
									LabelTextId="Text_Editor_Config_PublishPathSchedule",
									Hidden=false,
									Nullable=true,
									DefaultValue=new PRITANEX.Shared.Items.TSString ("defaultValue"), MinLen=0, MaxLen=4000
								}
							},
							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName, 
								FieldName="PublishFileNameSchedule", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSString).FullName,
								ValueDescription=new MSI.StringValueDescription() {
									Label="Filnamn på publicerad schemafil", 
									LabelTextId="Text_Editor_Config_PublishFileNameSchedule",
									ToolTip="Anger filnamnet inklusive filändelse.", 
									ToolTipTextId="Text_Editor_Config_PublishFileNameSchedule_ToolTip",
									Hidden=false,
									Nullable=true,
									DefaultValue=new PRITANEX.Shared.Items.TSString ("defaultValue"), MinLen=0, MaxLen=4000
								}
							},
							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName,  
								FieldName="OverwriteScheduleFile", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSBool).FullName,
								ValueDescription=new MSI.BoolValueDescription() {
									Label="Skriv över schemafilen om den finns", 
									LabelTextId="Text_Editor_Config_OverwriteScheduleFile",
									ToolTip="", 
									ToolTipTextId="Text_Editor_Config_OverwriteScheduleFile_ToolTip",
									Default=new PRITANEX.Shared.Items.TSBool(false)
								}
							},
							new TSIRR.SimpleClientEditorFieldDescription {
								ResourceTypeName=typeof(AgressoPayrollConfig).FullName, 
								FieldName="DecorateScheduleFile", 
								TSValueTypeName=typeof(PRITANEX.Shared.Items.TSBool).FullName,
								ValueDescription=new MSI.BoolValueDescription() {
									Label="Inkludera datum och tid i filnamnet för schemafilen. Datum och tid läggs in före filändelsen.", 
									LabelTextId="Text_Editor_Config_DecorateScheduleFile",
									ToolTip="", 
									ToolTipTextId="Text_Editor_Config_DecorateScheduleFile_ToolTip",
									Default=new PRITANEX.Shared.Items.TSBool(false)
								}
							}
						}
					}
				};

			// Both child editor lists are set to empty lists, so this settings editor has no
			// sub-editors of either kind.
			ret.ChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>();
			ret.DetailedChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>();

			//Actions som passar Editorn
			ret.ActionList = new List<MSI.ActionDescription>() {
				new MSI.ActionDescription() {
					// The only action is Save, placed in the secondary group, with ActOnPreloaded
					// set to true.
					Label = "Spara", LabelTextId = "Text_Editor_Config_Save", Group = MSI.ActionDescription.ActionGroup.Secondary
					,ActOnPreloaded = true
				}
			};

			// The description is built last, after the field group, the child lists and the
			// actions have all been assigned.
			var r = ret.CreateItemDescription();
			return r;
		}
	}
}
