/*
 * Holds the settings for a payroll transfer run and describes how the configuration part is edited
 * on a client. PayrollBaseOptions bundles a run name, a user selection and a config. The selection
 * covers a period, organizational units and attest and payroll-flag choices. The config covers
 * publish paths, file names and overwrite and decorate flags. Each of the three types has a static
 * Default that builds fresh objects on every read. PayrollBaseConfigEditor registers
 * PayrollBaseConfig with the editor framework and returns an item description whose field entries
 * refer to the config's fields by name string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PRITANEX.Shared;
using PRITANEX.Shared.Items;
using LanvoTo.WebTime;
using LanvoTo.Payroll;
using LanvoTo.WebTime.Bocif;


namespace LanvoTo.Payroll.Base
{
  /// <summary>
  /// Container handed around as one unit; UserSelection and Config are separate objects, so
  /// assigning either replaces that whole part rather than merging values.
  /// </summary>
  public class PayrollBaseOptions
  {
    public int? dummyId;
    public string InstanceName;
    public PayrollBaseSelection UserSelection;
    public PayrollBaseConfig Config;
    /// <summary>
    /// Each read builds a new selection and a new config through their own Default properties, so a
    /// caller may change the result freely without affecting later defaults.
    /// </summary>
    public static PayrollBaseOptions Default
    {
      get
      {
        return new PayrollBaseOptions() { InstanceName = "Parameters", Config = PayrollBaseConfig.Default, UserSelection = PayrollBaseSelection.Default };
      }
    }
  }
  /// <summary>
  /// Describes which time data a run takes: a date interval, an organizational unit or a list of
  /// units, and three flags about attested data and the payroll flag.
  /// </summary>
  public class PayrollBaseSelection
  {
    public int? dummyId;
    public string Name;
    public string Description;
    public DateTime IntervalStart;
    /// <summary>
    /// Default puts this on the first day of the following month, exactly one month after
    /// IntervalStart.
    /// </summary>
    public DateTime IntervalEnd;
    public OrganizationalUnit OrganizationalUnit;
    public bool OnlyAttestedData;
    public bool IfPayrollFlagSet;
    public bool SetPayrollFlag;
    /// <summary>
    /// Default gives an empty array rather than null, so code can loop over it without a null
    /// check.
    /// </summary>
    public OrganizationalUnitEntry[] OrganizationalUnits;
    public PayrollBaseSelection()
    {
    }
    /// <summary>
    /// Copies field by field. OrganizationalUnits is an array, so the copy and the source share the
    /// same array, and changing an element through one shows through the other.
    /// </summary>
    public PayrollBaseSelection(PayrollBaseSelection from)
    {
      this.Description = from.Description;
      this.dummyId = from.dummyId;
      this.IfPayrollFlagSet = from.IfPayrollFlagSet;
      this.IntervalEnd = from.IntervalEnd;
      this.IntervalStart = from.IntervalStart;
      this.Name = from.Name;
      this.OnlyAttestedData = from.OnlyAttestedData;
      this.OrganizationalUnit = from.OrganizationalUnit;
      this.OrganizationalUnits = from.OrganizationalUnits;
      this.SetPayrollFlag = from.SetPayrollFlag;
    }
    public static PayrollBaseSelection Default
    {
      get
      {
        // DateTime.Today has a midnight time part, so the interval bounds carry no time of day.
        DateTime startDate = DateTime.Today;
        // Steps back Day - 1 days to the first of the current month; on day 17 that is
        // AddDays(-16), and on day 1 it is AddDays(0).
        startDate = startDate.AddDays(-(startDate.Day - 1));
        // Starting from the first of a month, AddMonths(1) lands on the first of the next month
        // with no end-of-month clamping, and from December it rolls into January of the following
        // year.
        DateTime endDate = startDate.AddMonths(1);
        // The unit is an instance with a null Id rather than a null reference, so code reading
        // OrganizationalUnit.Id on a default selection does not dereference null.
        return new PayrollBaseSelection() { Name = "Min löneöverföring", Description = "Beskrivning", OrganizationalUnit = new OrganizationalUnit() { Id = null }, IntervalStart = startDate, IntervalEnd = endDate, IfPayrollFlagSet = false, SetPayrollFlag = true, OnlyAttestedData = true, OrganizationalUnits = new OrganizationalUnitEntry[0] };
      }
    }

  }
  /// <summary>
  /// Holds where and how the salary file and the schedule file are published, as two parallel sets
  /// of path, file name, prefix, overwrite and decorate fields.
  /// </summary>
  public class PayrollBaseConfig
  {
    /// <summary>
    /// Nullable, so it starts as null; the editor lists it as a hidden identity field.
    /// </summary>
    public int? dummyId;
    /// <summary>
    /// This field and WebTimeFileNamePrefix are marked Hidden and non-nullable in the editor, so
    /// users do not set them there.
    /// </summary>
    public string WebTimeRelativePath;
    public string WebTimeFileNamePrefix;
    // Not stored with the options (XmlSerializer cannot write an Encoding); the files fall back to Encoding.Default.
    [System.Xml.Serialization.XmlIgnore]
    public System.Text.Encoding encode;
    public string PublishPath;
    /// <summary>
    /// Neither this prefix nor PublishFileNamePrefixSchedule has an entry in the editor's field
    /// list, and neither takes part in the Is...Active checks.
    /// </summary>
    public string PublishFileNamePrefix;
    public string PublishFileName;
    public bool OverwriteSalaryFile;
    public bool DecorateSalaryFile;
    /// <summary>
    /// Schedule counterpart of PublishPath; it pairs with PublishFileNameSchedule in
    /// IsPublishScheduleActive the same way the salary fields pair.
    /// </summary>
    public string PublishPathSchedule;
    public string PublishFileNamePrefixSchedule;
    public string PublishFileNameSchedule;
    public bool OverwriteScheduleFile;
    public bool DecorateScheduleFile;

    public PayrollBaseConfig()
    {
    }
    /// <summary>
    /// Copies the path, file-name and flag fields one by one; strings are immutable, so the copy
    /// can be changed without affecting the source.
    /// </summary>
    public PayrollBaseConfig(PayrollBaseConfig from)
    {
      WebTimeRelativePath = from.WebTimeRelativePath;
      WebTimeFileNamePrefix = from.WebTimeFileNamePrefix;
      PublishPath = from.PublishPath;
      PublishFileNamePrefix = from.PublishFileNamePrefix;
      PublishFileName = from.PublishFileName;
      OverwriteSalaryFile = from.OverwriteSalaryFile;
      DecorateSalaryFile = from.DecorateSalaryFile;
      PublishPathSchedule = from.PublishPathSchedule;
      PublishFileNamePrefixSchedule = from.PublishFileNamePrefixSchedule;
      PublishFileNameSchedule = from.PublishFileNameSchedule;
      OverwriteScheduleFile = from.OverwriteScheduleFile;
      DecorateScheduleFile = from.DecorateScheduleFile;
    }
    public static PayrollBaseConfig Default
    {
      get
      {
        // All strings are empty rather than null and all flags false. On a default config, both
        // publish checks are therefore false, and nothing counts as published until a path and a
        // file name are both set.
        PayrollBaseConfig retVal = new PayrollBaseConfig() { WebTimeRelativePath = "", WebTimeFileNamePrefix = "", encode = System.Text.Encoding.Default, PublishPath = "", PublishFileNamePrefix = "", PublishFileName = "", PublishFileNamePrefixSchedule = "", PublishFileNameSchedule = "", PublishPathSchedule = "", DecorateSalaryFile = false, DecorateScheduleFile = false, OverwriteSalaryFile = false, OverwriteScheduleFile = false };
        return retVal;
      }
    }
    public bool IsPublishSalaryActive
    {
      // True only when both PublishFileName and PublishPath are non-null and non-empty. A path
      // that is set with an empty file name gives false, as does a file name with an empty path.
      get { return (!String.IsNullOrEmpty(PublishFileName)) && !String.IsNullOrEmpty(PublishPath); }
    }
    public bool IsPublishScheduleActive
    {
      // Same rule as the salary check, applied to PublishFileNameSchedule and PublishPathSchedule.
      get { return (!String.IsNullOrEmpty(PublishFileNameSchedule)) && !String.IsNullOrEmpty(PublishPathSchedule); }
    }
    /// <summary>
    /// This and the three properties below pass their flags straight through, giving callers the
    /// same Is...Active form used by the publish checks.
    /// </summary>
    public bool IsDecorateSalaryFileActive
    {
      get { return DecorateSalaryFile; }
    }
    public bool IsOverwriteSalaryFileActive
    {
      get { return OverwriteSalaryFile; }
    }
    public bool IsDecorateScheduleFileActive
    {
      get { return DecorateScheduleFile; }
    }
    public bool IsOverwriteScheduleFileActive
    {
      get { return OverwriteScheduleFile; }
    }
  }


  /// <summary>
  /// Supplies the client-side editor description for PayrollBaseConfig.
  /// </summary>
  public class PayrollBaseConfigEditor
  {
    #region Methods
    /// <summary>
    /// Registers the config type first, then builds a SimpleClientEditor bound to uri and converts
    /// it with CreateItemDescription. The ResourceTypeName strings equal the full name of
    /// PayrollBaseConfig, and each FieldName matches one of its public fields, so renaming a field
    /// or the type means changing these strings too. NewDefaultValues handles only a null argument,
    /// returning a fresh PayrollBaseConfig.Default, and throws ArgumentException for any other
    /// value. The editor has no child editors and a single Save action with ActOnPreloaded set.
    /// </summary>
    public Items.Rubberband.SimpleClientEditor Create(string uri)
    {
      // extra types which has to be known on the client to support filtering/columns definitions for lists with non consigned resource types
      Items.Rubberband.RegistrateExtraTypes.Registrate(new Type[] { typeof(PayrollBaseConfig) });
      // Return
      return new Items.Rubberband.SimpleClientEditor()
      {
        ComponentUri = uri,
        Caption = "Löneöverföring Parametrar", CaptionTextId = "Text_Editor_Config_Caption",
        ToolTip = "Parametrar", ToolTipTextId = "Text_Editor_Config_ToolTip",
        DescriptionName = new PRITANEX.Shared.Items.StringValueDescription { Key = "NameX" },
        ItemName = new Items.Rubberband.ToItemName(r => new PRITANEX.Shared.Items.TSString("Parametrar")),
        ResourceTypeName = "LanvoTo.Payroll.Base.PayrollBaseConfig", NewDefaultValues = new Items.Rubberband.NewDefaultValues(r => { if (r == null) { return PayrollBaseConfig.Default; } throw new ArgumentException(); }),
        FieldGroupList = new List<Items.Rubberband.SimpleClientEditorFieldGroup>(new[] {
          new Items.Rubberband.SimpleClientEditorFieldGroup {
            // One group, shown expanded, lists dummyId as a hidden identity field, the two WebTime
            // fields as hidden strings, and the salary and schedule path, name, overwrite and
            // decorate fields as visible. The visible string fields allow up to 4000 characters
            // and accept null. encode and both file-name prefixes have no entry, so this editor
            // does not show them.
            GroupName = "Kataloger och filnamn", GroupNameTextId = "Text_Editor_Config_GroupName",ToolTip="", ToolTipTextId="Text_Editor_Config_GroupName_ToolTip",Collapsed=false,
            FieldList = new List<Items.Rubberband.SimpleClientEditorFieldDescription>(new[] {
            // DummyId
            new Items.Rubberband.SimpleClientEditorFieldDescription { ResourceTypeName="LanvoTo.Payroll.Base.PayrollBaseConfig",  FieldName="dummyId", TSValueTypeName = "PRITANEX.Shared.Items.TSInt32", ValueDescription = new PRITANEX.Shared.Items.Int32ValueDescription { Hidden = true, IsIdentity = true } } , 
            // WebTimeRelativePath
            new Items.Rubberband.SimpleClientEditorFieldDescription { ResourceTypeName="LanvoTo.Payroll.Base.PayrollBaseConfig",  FieldName="WebTimeRelativePath", TSValueTypeName = "PRITANEX.Shared.Items.TSString", ValueDescription = new PRITANEX.Shared.Items.StringValueDescription { MinLen = 0, MaxLen = 4000, DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"), Nullable = false, Hidden = true, Label = "Relativkatalog intern fil", LabelTextId = "Text_Editor_Config_WebTimeRelativePath", ToolTip = "toolTip", ToolTipTextId = "Text_Editor_Config_WebTimeRelativePath_ToolTip", IsIdentity = false } },
            // WebTimeFileNamePrefix
            new Items.Rubberband.SimpleClientEditorFieldDescription { ResourceTypeName="LanvoTo.Payroll.Base.PayrollBaseConfig",  FieldName="WebTimeFileNamePrefix", TSValueTypeName = "PRITANEX.Shared.Items.TSString", ValueDescription = new PRITANEX.Shared.Items.StringValueDescription {  MinLen = 0, MaxLen = 4000, DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"), Nullable = false, Hidden = true, Label = "Filnamnsprefix intern fil", LabelTextId = "Text_Editor_Config_WebTimeFileNamePrefix", ToolTip = "toolTip", ToolTipTextId = "Text_Editor_Config_WebTimeFileNamePrefix_ToolTip" } },
            // PublishPath 
            new Items.Rubberband.SimpleClientEditorFieldDescription { ResourceTypeName="LanvoTo.Payroll.Base.PayrollBaseConfig",  FieldName="PublishPath", TSValueTypeName = "PRITANEX.Shared.Items.TSString", ValueDescription = new PRITANEX.Shared.Items.StringValueDescription { MinLen = 0, MaxLen = 4000, DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"), Nullable = true, Hidden = false, Label = "Publiceringskatalog lönefil", LabelTextId = "Text_Editor_Config_PublishPath", ToolTip = "toolTip", ToolTipTextId = "Text_Editor_Config_PublishPath_ToolTip", IsIdentity = false } },
            // PublishFileName
            new Items.Rubberband.SimpleClientEditorFieldDescription { ResourceTypeName="LanvoTo.Payroll.Base.PayrollBaseConfig",  FieldName="PublishFileName", TSValueTypeName = "PRITANEX.Shared.Items.TSString", ValueDescription = new PRITANEX.Shared.Items.StringValueDescription { MinLen = 0, MaxLen = 4000, DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"), Nullable = true, Hidden = false, Label = "Filnamn på publicerad lönefil", LabelTextId = "Text_Editor_Config_PublishFileName", ToolTip = "toolTip", ToolTipTextId = "Text_Editor_Config_PublishFileName_ToolTip" } },
            // OverwriteSalaryFile 
            new Items.Rubberband.SimpleClientEditorFieldDescription { ResourceTypeName="LanvoTo.Payroll.Base.PayrollBaseConfig",  FieldName="OverwriteSalaryFile", TSValueTypeName = "PRITANEX.Shared.Items.TSBool", ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription { Default = new PRITANEX.Shared.Items.TSBool(false), Label = "Skriv över lönefilen om den finns", LabelTextId = "Text_Editor_Config_OverwriteSalaryFile", ToolTip = "", ToolTipTextId = "Text_Editor_Config_OverwriteSalaryFile_ToolTip" } },
            // DecorateSalaryFile 
            new Items.Rubberband.SimpleClientEditorFieldDescription { ResourceTypeName="LanvoTo.Payroll.Base.PayrollBaseConfig",  FieldName="DecorateSalaryFile", TSValueTypeName = "PRITANEX.Shared.Items.TSBool", ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription { Default = new PRITANEX.Shared.Items.TSBool(false), Label = "Inkludera datum och tid i filnamnet för lönefilen. Datum och tid läggs in före filändelsen.", LabelTextId = "Text_Editor_Config_DecorateSalaryFile", ToolTip = "", ToolTipTextId = "Text_Editor_Config_DecorateSalaryFile_ToolTip" } }, 

           // PublishPathSchedule 
            new Items.Rubberband.SimpleClientEditorFieldDescription { ResourceTypeName="LanvoTo.Payroll.Base.PayrollBaseConfig",  FieldName="PublishPathSchedule", TSValueTypeName = "PRITANEX.Shared.Items.TSString", ValueDescription = new PRITANEX.Shared.Items.StringValueDescription { MinLen = 0, MaxLen = 4000, DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"), Nullable = true, Hidden = false, Label = "Publiceringskatalog schemafil", LabelTextId = "Text_Editor_Config_PublishPathSchedule", ToolTip = "toolTip", ToolTipTextId = "Text_Editor_Config_PublishPathSchedule_ToolTip", IsIdentity = false } },
            // PublishFileNameSchedule
            new Items.Rubberband.SimpleClientEditorFieldDescription { ResourceTypeName="LanvoTo.Payroll.Base.PayrollBaseConfig",  FieldName="PublishFileNameSchedule", TSValueTypeName = "PRITANEX.Shared.Items.TSString", ValueDescription = new PRITANEX.Shared.Items.StringValueDescription { MinLen = 0, MaxLen = 4000, DefaultValue = new PRITANEX.Shared.Items.TSString("defaultValue"), Nullable = true, Hidden = false, Label = "Filnamn på publicerad schemafil", LabelTextId = "Text_Editor_Config_PublishFileNameSchedule", ToolTip = "Anger filnamnet inklusive filändelse.", ToolTipTextId = "Text_Editor_Config_PublishFileNameSchedule_ToolTip" } },
            // OverwriteScheduleFile 
            new Items.Rubberband.SimpleClientEditorFieldDescription { ResourceTypeName="LanvoTo.Payroll.Base.PayrollBaseConfig",  FieldName="OverwriteScheduleFile", TSValueTypeName = "PRITANEX.Shared.Items.TSBool", ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription { Default = new PRITANEX.Shared.Items.TSBool(false), Label = "Skriv över schemafilen om den finns", LabelTextId = "Text_Editor_Config_OverwriteScheduleFile", ToolTip = "", ToolTipTextId = "Text_Editor_Config_OverwriteScheduleFile_ToolTip" } },
            // DecorateScheduleFile 
            new Items.Rubberband.SimpleClientEditorFieldDescription { ResourceTypeName="LanvoTo.Payroll.Base.PayrollBaseConfig",  FieldName="DecorateScheduleFile", TSValueTypeName = "PRITANEX.Shared.Items.TSBool", ValueDescription = new PRITANEX.Shared.Items.BoolValueDescription { Default = new PRITANEX.Shared.Items.TSBool(false), Label = "Inkludera datum och tid i filnamnet för schemafilen. Datum och tid läggs in före filändelsen.", LabelTextId = "Text_Editor_Config_DecorateScheduleFile", ToolTip = "", ToolTipTextId = "Text_Editor_Config_DecorateScheduleFile_ToolTip" } },
          }),
          }
        }),
        ChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>(new PRITANEX.Shared.Items.ReferenceValueDescription[] { // Child editors here... one for each List or reference to other object
        }),
        DetailedChildEditors = new List<PRITANEX.Shared.Items.ReferenceValueDescription>(new PRITANEX.Shared.Items.ReferenceValueDescription[] { // Child editors here... one for each List or reference to other object
          }),
        ActionList = new List<PRITANEX.Shared.Items.ActionDescription>(new[] { // Actions
          new PRITANEX.Shared.Items.ActionDescription { Label="Spara", LabelTextId="Text_Editor_Config_Save", Group= PRITANEX.Shared.Items.ActionDescription.ActionGroup.Save, ActOnPreloaded=true }
        })
      }.CreateItemDescription();
    }
    #endregion
  }

}
