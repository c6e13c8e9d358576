using System;
using System.Collections.Generic;
using System.Xml;
using LanvoTo.Items.Rubberband;
using PRITANEX.Shared.Items;
using PRITANEX.Logger;
using System.Xml.Serialization;

namespace LanvoTo.Import.TextFile
{
    [XmlTypeAttribute(Namespace = "http://www.lanvoto.se/2008/webTime/import/textfile")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlRootAttribute(Namespace = "http://www.lanvoto.se/2008/webTime/import/textfile", IsNullable = false)]
    public class TextFileImportConfiguration
    {
        public static TextFileImportConfiguration Default { get { return new TextFileImportConfiguration() 
        { 
            AutomaticReferenceMapping = true,
            AutomaticReferenceMappingSpecified = true,
            FilePath = "<sökväg till schemafilen>", 
            FileName = "<filnamn inkl filändelse>",
            ArchivePath = "<plats för arkivfil>",
            PollInterval = XmlConvert.ToString(TimeSpan.FromMinutes(5)),
            PollStart = DateTime.Today,
            PollStartSpecified = true, 
            ScheduleIntervalAttendance = "Närvaro - Planerad närvaro", 
            ScheduleIntervalBreak = "Rast - Rast"}; } }

        [XmlElementAttribute(Order = 9)]
        public System.Nullable<int> dummyId;

        [XmlElementAttribute(Order = 0)]
        public string FilePath;

        [XmlElementAttribute(Order = 1)]
        public string FileName;

        [XmlElementAttribute(Order = 2)]
        public string ArchivePath;

        [XmlElementAttribute(Order = 3)]
        public bool AutomaticReferenceMapping;

        [XmlIgnoreAttribute()]
        public bool AutomaticReferenceMappingSpecified;

        [XmlElementAttribute(DataType = "duration", Order = 4)]
        public string PollInterval;

        [System.Xml.Serialization.XmlElementAttribute(Order = 5)]
        public System.DateTime PollStart;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PollStartSpecified;

        [XmlElementAttribute(Order = 6)]
        public string ScheduleIntervalAttendance;

        [XmlElementAttribute(Order = 7)]
        public string ScheduleIntervalBreak;
    }

    public class TextFileConfigurationEditor
    {
        public static SimpleClientEditor Create(string uri)
        {
            RegistrateExtraTypes.Registrate(new[] { typeof(TextFileImportConfiguration) });

            return new SimpleClientEditor
            {
                ComponentUri = uri,
                Caption = "Fil import inställningar",
                ToolTip = "Inställningar",
                DescriptionName = new StringValueDescription { Key = "NameX" },
                ItemName = r => new TSString("Parametrar"),
                ResourceTypeName = "LanvoTo.Import.TextFile.TextFileImportConfiguration",
                NewDefaultValues = r => { if (r != null) { throw new ArgumentException(); } return TextFileImportConfiguration.Default; },
                FieldGroupList = new List<SimpleClientEditorFieldGroup> 
                { 
                    new SimpleClientEditorFieldGroup
                    { 
                        GroupName = "Inställningar",
                        ToolTip = "Inställningar för import av schemafil",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription { ResourceTypeName = "LanvoTo.Import.TextFile.TextFileImportConfiguration", FieldName = "dummyId", TSValueTypeName = "M3.Shared.Items.TSInt32", ValueDescription = new Int32ValueDescription { Hidden = true, IsIdentity = true } },
                            new SimpleClientEditorFieldDescription { ResourceTypeName = "LanvoTo.Import.TextFile.TextFileImportConfiguration", FieldName = "FilePath", TSValueTypeName = "M3.Shared.Items.TSString", ValueDescription = new StringValueDescription { ToolTip  = @"Sökväg till schemafilen, e.g\\SERVER\Katalog\", Label = @"Sökväg till schemafilen", Nullable = false, DefaultValue = new TSString(@"C:\WebTime\Importfil\plandata.txt"), MinLen = 0, MaxLen = 4000 } },
                            new SimpleClientEditorFieldDescription { ResourceTypeName = "LanvoTo.Import.TextFile.TextFileImportConfiguration", FieldName = "FileName", TSValueTypeName = "M3.Shared.Items.TSString", ValueDescription = new StringValueDescription { ToolTip  = "Schemafilens namn inkl filändelse, e.g plandata.txt", Label = "Filnamn", Nullable = false, DefaultValue = new TSString("plandata.txt"), MinLen = 0, MaxLen = 4000 } },
                            new SimpleClientEditorFieldDescription { ResourceTypeName = "LanvoTo.Import.TextFile.TextFileImportConfiguration", FieldName = "ArchivePath", TSValueTypeName = "M3.Shared.Items.TSString", ValueDescription = new StringValueDescription { ToolTip  = @"Sökväg till katalog för arkivfiler, e.g\\SERVER\Katalog\", Label = @"Plats för arkivfiler", Nullable = true, DefaultValue = new TSString(@"C:\WebTime\ImportArchive\"), MinLen = 0, MaxLen = 4000 } },
                            new SimpleClientEditorFieldDescription { ResourceTypeName = "LanvoTo.Import.TextFile.TextFileImportConfiguration", FieldName = "PollInterval", TSValueTypeName = "M3.Shared.Items.TSTimeSpan", ValueDescription = new TimeSpanValueDescription { Label ="Pollintervall", ToolTip = "Önskat intervall för hämtning av schemafil.Rekommenderat lägsta värde 5 min. Ett lägre värde gör att planeringarna uppdateras snabbare i WebTime, men kan leda till försämrad prestanda.", Default = new TSTimeSpan(TimeSpan.FromMinutes(5)), Max = new TSTimeSpan(TimeSpan.MaxValue), Min = new TSTimeSpan(TimeSpan.FromMinutes(1)) } }
                        }
                    },
                    new SimpleClientEditorFieldGroup
                    { 
                        GroupName = "Koppling planerad tid från planeringssystem till schemaintervall (vid import av schemaposter)",
                        ToolTip = "Koppla planeringar från externt system till rätt schemaintervall i WebTime",
                        Collapsed = false,
                        FieldList = new List<SimpleClientEditorFieldDescription>
                        {
                            new SimpleClientEditorFieldDescription { ResourceTypeName = "LanvoTo.Import.TextFile.TextFileImportConfiguration", FieldName = "ScheduleIntervalAttendance", TSValueTypeName = "M3.Shared.Items.TSString", ValueDescription = new PRITANEX.Shared.Items.StringValueDescription { Label = "Schemaintervall för planerad närvaro", ToolTip = "Ange schemaintervall för närvarotid. e.g Närvaro - Planerad närvaro", Nullable = false, DefaultValue = new TSString("Närvaro - Planerad närvaro"), MinLen = 0, MaxLen = 4000 } },
                            new SimpleClientEditorFieldDescription { ResourceTypeName = "LanvoTo.Import.TextFile.TextFileImportConfiguration", FieldName = "ScheduleIntervalBreak", TSValueTypeName = "M3.Shared.Items.TSString", ValueDescription = new PRITANEX.Shared.Items.StringValueDescription { Label = "Schemaintervall för schemalagda raster", ToolTip = "Ange schemaintervall för rast. e.g Rast - rast", Nullable = true, DefaultValue = new TSString("Rast - rast"), MinLen = 0, MaxLen = 4000 } }
                        }
                    }
                },
                ChildEditors = new List<ReferenceValueDescription> { },
                DetailedChildEditors = new List<ReferenceValueDescription> { },
                ActionList = new List<ActionDescription> { new ActionDescription { Label = "Spara", Group = ActionDescription.ActionGroup.LongText, ActOnPreloaded = true } }
            }.CreateItemDescription();
        }
    }
}
