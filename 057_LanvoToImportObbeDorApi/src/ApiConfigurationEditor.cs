/*
 * Builds the settings form for an ObbeDorApiConfiguration record, which an admin client uses to
 * edit the connection, polling and full-sync settings. Create first registers the configuration
 * type and then fills one SimpleClientEditor object initializer. That initializer holds two field
 * groups, a factory for new records and a single save action. It then hands the finished editor to
 * CreateItemDescription and returns the result. The form ties to the configuration class only
 * through its full type name and plain field-name strings, so both sides must change together.
 */
namespace LanvoTo.Import.ObbeDorApi
{
    using System;
    using System.Collections.Generic;
    using PRITANEX.Shared.Items;
    using LanvoTo.Items;
    using LanvoTo.Items.Rubberband;

    /// <summary>
    /// Builds the admin settings form description for ObbeDorApiConfiguration: its field groups,
    /// the limits on each field, and the save action.
    /// </summary>
    public class ApiConfigurationEditor
    {
        /// <summary>
        /// Each call builds a fresh editor; nothing is cached between calls. The uri argument is
        /// only used as the ComponentUri of the returned editor, so two calls with different uris
        /// give editors that differ only there. Every field description below names the same
        /// resource type, typeof(ObbeDorApiConfiguration).FullName, as the editor itself. A field
        /// added for another type would need its own ResourceTypeName.
        /// </summary>
        public static SimpleClientEditor Create(string uri)
        {
            // Registration happens before the editor is built, so the configuration type is
            // already passed to RegistrateExtraTypes by the time CreateItemDescription runs. The
            // array form allows more types to be added here later in the same call.
            RegistrateExtraTypes.Registrate(new[] { typeof(ObbeDorApiConfiguration) });

            // The whole editor is one object initializer, and CreateItemDescription is called only
            // after every property has been set, including the group and action lists. Its result
            // is what Create returns. ItemName ignores its argument and always yields the same
            // caption. ChildEditors and DetailedChildEditors are set to empty lists rather than
            // left null. The form describes BaseUri, IntegrationId, PollInterval, EnableFullSync,
            // FullSyncInterval, FullSyncOffset, FullSyncDuration and the hidden dummyId. The
            // configuration class also has AutomaticReferenceMapping and PollStart, which get no
            // field description here, so the form does not show them.
            return new SimpleClientEditor
                   {
                       ComponentUri = uri,
                       Caption = "ObbeDor API Parametrar", CaptionTextId = "Text_Editor_ObbeDor_Config_Caption",
                       ToolTip = "Parametrar", ToolTipTextId = "Text_Editor_ObbeDor_Config_Caption_ToolTip",
                       DescriptionName = new StringValueDescription { Key = "NameX" },
                       ItemName = r => new TSString("Parametrar"),
                       ResourceTypeName = typeof(ObbeDorApiConfiguration).FullName,
                       NewDefaultValues = r =>
                                              {
                                                  // A null argument is the only accepted input, and it
                                                  // yields ObbeDorApiConfiguration.Default. That
                                                  // property builds a new object on every read, so
                                                  // each new record gets its own instance. Its
                                                  // PollStart is DateTime.Today at the moment of the
                                                  // call, not at the moment Create ran. Default stores
                                                  // the time spans as xs:duration strings made with
                                                  // XmlConvert. For example, TimeSpan.FromMinutes(5)
                                                  // becomes "PT5M" and TimeSpan.FromHours(24) becomes
                                                  // "P1D". It also sets IntegrationId to 407 and
                                                  // FullSyncDuration to 31, together with their
                                                  // Specified flags.
                                                  if (r == null) return ObbeDorApiConfiguration.Default;
                                                  // Any non-null argument ends here with a
                                                  // message-less ArgumentException, so callers can
                                                  // only ask for defaults for a record that does not
                                                  // yet exist.
                                                  throw new ArgumentException();
                                              },
                       FieldGroupList = new List<SimpleClientEditorFieldGroup>
                                        {
                                            new SimpleClientEditorFieldGroup
                                            {
                                                // The two groups split the connection and polling
                                                // settings from the full-sync settings. Each visible
                                                // label, tooltip and group name is paired with a
                                                // TextId that uses the Text_Editor_ObbeDor_Config_
                                                // prefix. Keep each pair together when adding a
                                                // field, so every caption and its text key stay
                                                // matched. PollInterval has a minimum of one minute
                                                // and FullSyncInterval a minimum of two minutes.
                                                // FullSyncOffset is a time of day, limited to the
                                                // range zero to one day. FullSyncDuration counts
                                                // days back in time, where 0 means unlimited, so its
                                                // minimum is 0.
                                                GroupName = "Inställningar",
                                                GroupNameTextId = "Text_Editor_ObbeDor_Config_GroupName",
                                                ToolTip = "Inställningar för anslutning till ObbeDor API",
                                                ToolTipTextId = "Text_Editor_ObbeDor_Config_GroupName_ToolTip",
                                                Collapsed = false,
                                                FieldList = new List<SimpleClientEditorFieldDescription>
                                                            {
                                                                new SimpleClientEditorFieldDescription
                                                                {
                                                                    // Each FieldName is a plain string that must match a
                                                                    // public field of ObbeDorApiConfiguration exactly.
                                                                    // Renaming a field there still compiles but breaks
                                                                    // this mapping. dummyId is the hidden identity
                                                                    // field. It is nullable and has XML Order 9, so it
                                                                    // serializes after all the settings fields.
                                                                    ResourceTypeName = typeof(ObbeDorApiConfiguration).FullName,
                                                                    FieldName = "dummyId", TSValueTypeName = typeof(TSInt32).FullName,
                                                                    ValueDescription = new Int32ValueDescription
                                                                    {
                                                                        Hidden = true,
                                                                        IsIdentity = true
                                                                    }
                                                                },
                                                                new SimpleClientEditorFieldDescription
                                                                {
                                                                    ResourceTypeName = typeof(ObbeDorApiConfiguration).FullName,
                                                                    FieldName = "BaseUri", TSValueTypeName = typeof(TSString).FullName,
                                                                    ValueDescription = new StringValueDescription
                                                                                       {
                                                                                            ToolTip = "HTTP address till ObbeDor API, e.g. http://obbedor/obbedorapi/",
                                                                                            ToolTipTextId = "Text_Editor_ObbeDor_Config_BaseUri_ToolTip",
                                                                                            Label = "ObbeDor API address", LabelTextId = "Text_Editor_ObbeDor_Config_BaseUri",
                                                                                            Nullable = false, DefaultValue = new TSString("http://obbedor/obbedorapi/"),
                                                                                            MinLen = 0, MaxLen = 4000
                                                                                       }
                                                                },
                                                                new SimpleClientEditorFieldDescription
                                                                {
                                                                    ResourceTypeName = typeof(ObbeDorApiConfiguration).FullName,
                                                                    FieldName = "IntegrationId", FieldName_IsSpecified = "IntegrationIdSpecified", TSValueTypeName = typeof(TSInt32).FullName,
                                                                    ValueDescription = new Int32ValueDescription
                                                                    {
                                                                        Label = "Integrations ID", LabelTextId = "Text_Editor_ObbeDor_Config_IntegrationId",
                                                                        ToolTip = "ObbeDor's identifierare för WebTime, normalt 407.",
                                                                        ToolTipTextId = "Text_Editor_ObbeDor_Config_IntegrationId_ToolTip",
                                                                        Default = new TSInt32(407), Min = new TSInt32(Int32.MinValue), Max = new TSInt32(Int32.MaxValue)
                                                                    }
                                                                },
                                                                new SimpleClientEditorFieldDescription
                                                                {
                                                                    ResourceTypeName = typeof(ObbeDorApiConfiguration).FullName,
                                                                    FieldName = "PollInterval", TSValueTypeName = typeof(TSTimeSpan).FullName,
                                                                    ValueDescription = new TimeSpanValueDescription
                                                                                       {
                                                                                            Label = "Pollintervall", LabelTextId = "Text_Editor_ObbeDor_Config_PollInterval",
                                                                                            ToolTip = "Intervall mellan hämtning av uppdateringar från ObbeDor. Ett lägre värde göra att uppdateringar i ObbeDor reflekteras snabbare i WebTime, men kan leda till försämrad prestanda.",
                                                                                            ToolTipTextId = "Text_Editor_ObbeDor_Config_PollInterval_ToolTip",
                                                                                            Default = new TSTimeSpan(TimeSpan.FromMinutes(5)), Max = new TSTimeSpan(TimeSpan.MaxValue), Min = new TSTimeSpan(TimeSpan.FromMinutes(1))
                                                                                       }
                                                                }
                                                            }
                                            },
                                            new SimpleClientEditorFieldGroup
                                            {
                                                GroupName = "Full synkronisering",
                                                GroupNameTextId = "Text_Editor_ObbeDor_Config_GroupNameFullSync",
                                                ToolTip = "Inställningar för full synkronisering",
                                                ToolTipTextId = "Text_Editor_ObbeDor_Config_GroupNameFullSync_ToolTip",
                                                Collapsed = false,
                                                FieldList = new List<SimpleClientEditorFieldDescription>
                                                            {
                                                                new SimpleClientEditorFieldDescription
                                                                {
                                                                    // EnableFullSync, IntegrationId and FullSyncDuration
                                                                    // each carry a FieldName_IsSpecified naming the
                                                                    // matching bool in ObbeDorApiConfiguration. Those
                                                                    // bools are marked XmlIgnore, and XmlSerializer
                                                                    // writes a value-type element only when its
                                                                    // Specified flag is true. So a value with its flag
                                                                    // false is left out of the XML. For example, a
                                                                    // configuration with EnableFullSync true but
                                                                    // EnableFullSyncSpecified false serializes with no
                                                                    // EnableFullSync element at all. The time-span
                                                                    // fields are strings in the configuration class, so
                                                                    // they have no such flag. Their TSTimeSpan values
                                                                    // correspond to the class's xs:duration strings.
                                                                    ResourceTypeName = typeof(ObbeDorApiConfiguration).FullName,
                                                                    FieldName = "EnableFullSync", FieldName_IsSpecified = "EnableFullSyncSpecified", TSValueTypeName = typeof(TSBool).FullName,
                                                                    ValueDescription = new BoolValueDescription
                                                                    {
                                                                        Label = "Aktivera full synkronisering", LabelTextId = "Text_Editor_ObbeDor_Config_EnableFullSync",
                                                                        ToolTip = "Aktiverar regelbunden full synkronisering av data.",
                                                                        ToolTipTextId = "Text_Editor_ObbeDor_Config_EnableFullSync_ToolTip", Default = new TSBool(false),
                                                                    }
                                                                },
                                                                new SimpleClientEditorFieldDescription
                                                                {
                                                                    ResourceTypeName = typeof(ObbeDorApiConfiguration).FullName,
                                                                    FieldName = "FullSyncInterval", TSValueTypeName = typeof(TSTimeSpan).FullName,
                                                                    ValueDescription = new TimeSpanValueDescription
                                                                                       {
                                                                                            Label = "Intervall för full synkronisering", LabelTextId = "Text_Editor_ObbeDor_Config_FullSyncInterval",
                                                                                            ToolTip = "Intervall mellan fyll synkronisering.", ToolTipTextId = "Text_Editor_ObbeDor_Config_FullSyncInterval_ToolTip",
                                                                                            Default = new TSTimeSpan(TimeSpan.FromHours(24)), Max = new TSTimeSpan(TimeSpan.MaxValue), Min = new TSTimeSpan(TimeSpan.FromMinutes(2))
                                                                                       }
                                                                },
                                                                new SimpleClientEditorFieldDescription
                                                                {
                                                                    ResourceTypeName = typeof(ObbeDorApiConfiguration).FullName,
                                                                    FieldName = "FullSyncOffset", TSValueTypeName = typeof(TSTimeSpan).FullName,
                                                                    ValueDescription = new TimeSpanValueDescription
                                                                                       {
                                                                                            Label = "Klockslag för full synkronisering", LabelTextId = "Text_Editor_ObbeDor_Config_FullSyncOffset",
                                                                                            ToolTip = "Tid på dygnet som är grund för synkroniseringsintervallet.", ToolTipTextId = "Text_Editor_ObbeDor_Config_FullSyncOffset_ToolTip",
                                                                                            Default = new TSTimeSpan(TimeSpan.FromHours(3)), Max = new TSTimeSpan(TimeSpan.FromDays(1)), Min = new TSTimeSpan(TimeSpan.Zero)
                                                                                       }
                                                                },
                                                                new SimpleClientEditorFieldDescription
                                                                {
                                                                    ResourceTypeName = typeof(ObbeDorApiConfiguration).FullName,
                                                                    FieldName = "FullSyncDuration", FieldName_IsSpecified = "FullSyncDurationSpecified", TSValueTypeName = typeof(TSInt32).FullName,
                                                                    ValueDescription = new Int32ValueDescription
                                                                                       {
                                                                                           Label = "Antal dagar", LabelTextId = "Text_Editor_ObbeDor_Config_FullSyncDuration",
                                                                                           ToolTip = "Antal dagar bakåt i tiden att inkludera vid full synkronisering, ange 0 för obegränsat antal dagar.",
                                                                                           ToolTipTextId = "Text_Editor_ObbeDor_Config_FullSyncDuration_ToolTip", Default = new TSInt32(31), Min = new TSInt32(0), Max = new TSInt32(Int32.MaxValue)
                                                                                       }
                                                                }
                                                            }
                                            },
                                        },
                       ChildEditors = new List<ReferenceValueDescription>(),
                       DetailedChildEditors = new List<ReferenceValueDescription>(),
                       ActionList = new List<ActionDescription>
                                    {
                                        new ActionDescription { Label = "Spara", LabelTextId = "Text_Editor_ObbeDor_Config_Save", Group = ActionDescription.ActionGroup.Save, ActOnPreloaded = true }
                                    }
                   }.CreateItemDescription();
        }
    }
}
