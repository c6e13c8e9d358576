/*
 * Describes the editor for the server-wide settings record, which is reached through a menu path
 * and bound to IBocifService<ServerSettings>. Reads go through the service's Get method with the
 * Parameters delegate, and Iterator turns whatever Get returns into the ServerSettings objects to
 * edit. New records are seeded by NewDefaultValues and saved through Create with
 * ServiceParametersAdd, and existing ones are saved through Update with ServiceParametersUpdate.
 * The organization identifier and view period in every call are fixed, and none of the delegates
 * reads the predicate or Item it is given. Create combines these delegates with one group of eight
 * fields and two actions, and returns the result of CreateItemDescription.
 */
namespace LanvoTo.Component.Organization.Items.RubberBand
{
    using System.Collections.Generic;
    using PRITANEX.Shared.Items;
    using LanvoTo.Component.Organization.Items.Services;
    using LanvoTo.Items.Rubberband;
    using LanvoTo.WebTime.Bocif;

    public class EditorServerSettings
    {
        /// <summary>
        /// Every settings record gets the same fixed display name, and the argument is not
        /// inspected.
        /// </summary>
        private static ToItemName ToItemName = delegate(object r)
        {
            return new TSString("??Serverinställningar??");
        };

        /// <summary>
        /// Builds the four-element argument array for Get. It holds OrganizationIdentifier.Default
        /// converted to LanvoTo.WebTime.Bocif.OrganizationIdentifier, then null, then
        /// MyViewPeriod.Test, then null. The resource predicate is ignored, so every fetch passes
        /// the same arguments whichever item is being opened.
        /// </summary>
        private static ServiceParametersGet Parameters = delegate(object resourcePredicate)
        {
            return new object[]
                {
                    (LanvoTo.WebTime.Bocif.OrganizationIdentifier)OrganizationIdentifier.Default,
                    null,
                    MyViewPeriod.Test,
                    null
                };
        };

        /// <summary>
        /// Create gets three arguments: the organization identifier, the edited resource in second
        /// place, and the view period last. Unlike the Get and Update arrays, this one has no null
        /// slot.
        /// </summary>
        private static ServiceParametersAdd ServiceParametersAdd = delegate(object resource)
        {
            return new object[] { (LanvoTo.WebTime.Bocif.OrganizationIdentifier)OrganizationIdentifier.Default, resource, MyViewPeriod.Test };
        };

        /// <summary>
        /// The identity reported for a created resource is always TSIdent.Null(), and the resource
        /// is not inspected.
        /// </summary>
        private static GetIdentityFromResource GetIdentityFromResource = delegate(object r)
        {
            return TSIdent.Null();
        };

        /// <summary>
        /// Update gets four arguments. The resource is second, and the view period moves to the
        /// fourth slot behind a null; the Item argument is not read.
        /// </summary>
        private static ServiceParametersUpdate ServiceParametersUpdate = delegate(Item item, object resource)
        {
            return new object[]
                {
                    (LanvoTo.WebTime.Bocif.OrganizationIdentifier)OrganizationIdentifier.Default,
                    resource,
                    null,
                    MyViewPeriod.Test
                };
        };

        /// <summary>
        /// Fills in a settings object the caller supplies rather than creating one. r must be a
        /// ServerSettings, because `as` yields null for anything else and the first assignment
        /// would then throw a NullReferenceException.
        /// </summary>
        private static NewDefaultValues NewDefaultValues = delegate(object r)
        {
            ServerSettings res = r as ServerSettings;
            res.DefaultLanguage = "sv-SE";
            res.UseEagerWorkpassCalculation = false;
            // Each value set here is paired with its Specified flag set to true, matching the
            // FieldName_IsSpecified paths declared for these fields. UseProjectUnitRegistration,
            // UseProjectSecondUnitRegistration, UseOnCall and
            // AllowDeviationRegistrationForRestrictedUser, and their flags, are left as the
            // supplied object has them.
            res.UseEagerWorkpassCalculationSpecified = true;
            // A depth of 0 sits at the lower bound of the 0 to 4 range that the depth field
            // allows, and it fits with UseAutomaticProjectCreation being set to false below.
            res.AutomaticProjectCreationDepth = 0;
            res.AutomaticProjectCreationDepthSpecified = true;
            res.UseAutomaticProjectCreation = false;
            res.UseAutomaticProjectCreationSpecified = true;
            return res;
        };

        /// <summary>
        /// Unwraps the Get result. A Settings object yields its ServerSettings member, a
        /// ServerSettings yields itself, and null or any other type yields nothing. For example, a
        /// Settings with ServerSettings set gives a one-element sequence and a plain string gives
        /// an empty one. A Settings whose ServerSettings is null still yields that null element,
        /// since only the outer object is checked.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<object> Iterator(object result)
        {
            if (!ReferenceEquals(result, null) && result is LanvoTo.WebTime.Bocif.Settings)
            {
                yield return (result as LanvoTo.WebTime.Bocif.Settings).ServerSettings;
            }
            if (!ReferenceEquals(result, null) && result is LanvoTo.WebTime.Bocif.ServerSettings)
            {
                yield return result;
            }
        }

        public static SimpleClientEditor Create()
        {
            // Menu is a slash-separated path. RightsAttributes holds a single value that combines
            // the setting read and update flags with bitwise OR.
            SimpleClientEditor ret = new SimpleClientEditor
            {
                Menu = "Server/Inställningar",
                MenuTextId = "Text_Editor_ServerSettings_Menu",
                ComponentUri = "LanvoTo.zalnebex.se/RubberBand/WebTimeServerSettings",
                Caption = "Serverinställningar",
                CaptionTextId = "Text_Editor_ServerSettings_Caption",
                ToolTip = "ToolTip",
                ToolTipTextId = "Text_Editor_ServerSettings_Caption_ToolTip",
                DescriptionName = new StringValueDescription
                {
                    Key = "Name"
                },
                ItemName = ToItemName,
                RightsAttributes = new RightsAttribute[] { RightsAttribute.Setting_Update | RightsAttribute.Setting_Read | RightsAttribute.Setting_Update | RightsAttribute.Setting_Read },
                ServiceGets = new ServiceDescriptionGet[]
                                {
                                    new ServiceDescriptionGet()
                                    {
                                        // Get, Create and Update all target the same
                                        // IBocifService<ServerSettings> interface and differ only
                                        // in method name and parameter delegate. GetIterator is
                                        // the static Iterator above, which turns the Get result
                                        // into editable ServerSettings objects.
                                        Interface = typeof(IBocifService<ServerSettings>),
                                        MethodName = "Get",
                                        Parameters = Parameters,
                                        GetIterator = Iterator
                                    }
                                },
                ServiceDescriptionAdd = new ServiceDescriptionAdd
                {
                    Interface = typeof(IBocifService<ServerSettings>),
                    MethodName = "Create",
                    Parameters = ServiceParametersAdd,
                    GetIdentity = GetIdentityFromResource
                },
                ServiceDescriptionUpdate = new ServiceDescriptionUpdate
                {
                    Interface = typeof(IBocifService<ServerSettings>),
                    MethodName = "Update",
                    Parameters = ServiceParametersUpdate
                },
                ResourceTypeName = typeof(ServerSettings).FullName,
                NewDefaultValues = NewDefaultValues,
                FieldGroupList = new System.Collections.Generic.List<SimpleClientEditorFieldGroup>(
                    new SimpleClientEditorFieldGroup[]
                    {
                        new SimpleClientEditorFieldGroup
                        {
                            // The group starts expanded (Collapsed false) and lists eight fields.
                            // DefaultLanguage is marked IsIdentity and limited to 0 to 10
                            // characters, and every other field is paired with its Specified flag
                            // through FieldName_IsSpecified.
                            GroupName = "Inställningar",
                            GroupNameTextId = "Text_Editor_ServerSettings_GroupName",
                            ToolTip = "toolTip",
                            ToolTipTextId = "Text_Editor_ServerSettings_GroupName_ToolTip",
                            Collapsed = false,
                            FieldList = new System.Collections.Generic.List<SimpleClientEditorFieldDescription>(
                                new SimpleClientEditorFieldDescription[]
                                {
                                    new SimpleClientEditorFieldDescription
                                    {
                                        // AutomaticProjectCreationDepth is the only integer field
                                        // and is bounded by Min 0 and Max 4. The other six fields
                                        // are booleans that default to false, and the last four of
                                        // them carry only a Label and a Default, with no text ids
                                        // or tooltip. ChildEditors and DetailedChildEditors are
                                        // empty lists rather than null, so no sub-editors are
                                        // attached.
                                        ResourceTypeName = typeof(ServerSettings).FullName,
                                        FieldName = AnnotationDescription.Path<ServerSettings>(r => r.DefaultLanguage),
                                        TSValueTypeName = typeof(TSString).ToString(),
                                        ValueDescription = new StringValueDescription
                                        {
                                            IsIdentity = true,
                                            Label = "Standard språk",
                                            LabelTextId = "Text_Editor_ServerSettings_DefaultLanguage",
                                            ToolTip = "toolTip",
                                            ToolTipTextId = "Text_Editor_ServerSettings_DefaultLanguage_ToolTip",
                                            DefaultValue = new TSString("defaultValue"),
                                            MaxLen = 10,
                                            MinLen = 0,
                                        }
                                    },
                                    new SimpleClientEditorFieldDescription
                                    {
                                        ResourceTypeName = typeof(ServerSettings).FullName,
                                        FieldName = AnnotationDescription.Path<ServerSettings>(r => r.UseEagerWorkpassCalculation),
                                        FieldName_IsSpecified = AnnotationDescription.Path<ServerSettings>(r => r.UseEagerWorkpassCalculationSpecified),
                                        TSValueTypeName = typeof(TSBool).ToString(),
                                        ValueDescription = new BoolValueDescription
                                        {
                                            Label = "Aktivera automatisk omräkning",
                                            LabelTextId = "Text_Editor_ServerSettings_UseEagerWorkpassCalculation",
                                            ToolTip = "Anger att omräkning sker så snart ett resultat blir inaktuellt.\r\nAnnars sker omräkningen först när någon försöker hämta resultatet, eller vid förändring.",
                                            ToolTipTextId = "Text_Editor_ServerSettings_UseEagerWorkpassCalculation_ToolTip",
                                            Default = new TSBool(false)
                                        }
                                    },
                                    new SimpleClientEditorFieldDescription
                                    {
                                        ResourceTypeName = typeof(ServerSettings).FullName,
                                        FieldName = AnnotationDescription.Path<ServerSettings>(r => r.UseAutomaticProjectCreation),
                                        FieldName_IsSpecified = AnnotationDescription.Path<ServerSettings>(r => r.UseAutomaticProjectCreationSpecified),
                                        TSValueTypeName = typeof(TSBool).ToString(),
                                        ValueDescription = new BoolValueDescription
                                        {
                                            Label = "Skapa projekt och aktiviteter i projektsystemet automatiskt",
                                            LabelTextId = "Text_Editor_ServerSettings_UseAutomaticProjectCreation",
                                            ToolTip = "",
                                            ToolTipTextId = "Text_Editor_ServerSettings_UseAutomaticProjectCreation_ToolTip",
                                            Default = new TSBool(false)
                                        }
                                    },
                                    new SimpleClientEditorFieldDescription
                                    {
                                        ResourceTypeName = typeof(ServerSettings).FullName,
                                        FieldName = AnnotationDescription.Path<ServerSettings>(r => r.AutomaticProjectCreationDepth),
                                        FieldName_IsSpecified = AnnotationDescription.Path<ServerSettings>(r => r.AutomaticProjectCreationDepthSpecified),
                                        TSValueTypeName = typeof(TSInt32).ToString(),
                                        ValueDescription = new Int32ValueDescription
                                        {
                                            Label = "Antal projektnivåer (då projekt och aktiviteter skapas automatiskt)",
                                            ToolTip = "",
                                            Max = new TSInt32(4),
                                            Min = new TSInt32(0),
                                            LabelTextId = "Text_Editor_ServerSettings_AutomaticProjectCreationDepth",
                                            ToolTipTextId = "Text_Editor_ServerSettings_AutomaticProjectCreationDepth_ToolTip"
                                        }
                                    },
                                    new SimpleClientEditorFieldDescription
                                    {
                                        ResourceTypeName = typeof(ServerSettings).FullName,
                                        FieldName = AnnotationDescription.Path<ServerSettings>(r => r.UseProjectUnitRegistration),
                                        FieldName_IsSpecified = AnnotationDescription.Path<ServerSettings>(r => r.UseProjectUnitRegistrationSpecified),
                                        TSValueTypeName = typeof(TSBool).ToString(),
                                        ValueDescription = new BoolValueDescription
                                        {
                                            Label = "Aktivera antal registrering för projekt.",
                                            Default = new TSBool(false)
                                        }
                                    },
                                    new SimpleClientEditorFieldDescription              
                                    {
                                        ResourceTypeName = typeof(ServerSettings).FullName,
                                        FieldName = AnnotationDescription.Path<ServerSettings>(r => r.UseProjectSecondUnitRegistration),
                                        FieldName_IsSpecified = AnnotationDescription.Path<ServerSettings>(r => r.UseProjectSecondUnitRegistrationSpecified),
                                        TSValueTypeName = typeof(TSBool).ToString(),
                                        ValueDescription = new BoolValueDescription
                                        {   
                                            Label = "Aktivera antal 2 registrering för projekt.",
                                            Default = new TSBool(false)
                                        }
                                    },
                                      new SimpleClientEditorFieldDescription
                                    {
                                        ResourceTypeName = typeof(ServerSettings).FullName,
                                        FieldName = AnnotationDescription.Path<ServerSettings>(r => r.UseOnCall),
                                        FieldName_IsSpecified = AnnotationDescription.Path<ServerSettings>(r => r.UseOnCallSpecified),
                                        TSValueTypeName = typeof(TSBool).ToString(),
                                        ValueDescription = new BoolValueDescription
                                        {
                                            Label = "Aktivera beredskaps beräkning (kräver omstart av server).",
                                            Default = new TSBool(false)
                                        }
                                    },
                                   new SimpleClientEditorFieldDescription
                                    {
                                        ResourceTypeName = typeof(ServerSettings).FullName,
                                        FieldName = AnnotationDescription.Path<ServerSettings>(r => r.AllowDeviationRegistrationForRestrictedUser),
                                        FieldName_IsSpecified = AnnotationDescription.Path<ServerSettings>(r => r.AllowDeviationRegistrationForRestrictedUserSpecified),
                                        TSValueTypeName = typeof(TSBool).ToString(),
                                        ValueDescription = new BoolValueDescription
                                        {
                                            Label = "Tillåt avvikelserapportering vid inlogg med anst.nr (kräver omstart av server).",
                                            Default = new TSBool(false)
                                        }
                                    },

                                })
                        }
                    }),
                ChildEditors = new List<ReferenceValueDescription>(new ReferenceValueDescription[] { }),
                DetailedChildEditors = new List<ReferenceValueDescription>(new ReferenceValueDescription[] { }),
                ActionList = new System.Collections.Generic.List<ActionDescription>(new ActionDescription[] 
                    {
                        new ActionDescription
                        {
                            // There are only two actions, one in the Edit group and one in
                            // DataHandling, and neither sets ActOnPreloaded. No Construction or
                            // Delete action is listed, even though ServiceDescriptionAdd is set.
                            Label = "Spara",
                            LabelTextId = "Text_Editor_ServerSettings_Save",
                            Group = ActionDescription.ActionGroup.Edit
                        },
                        new ActionDescription
                        {
                            Label = "Ladda om",
                            LabelTextId = "Text_Editor_ServerSettings_Reload",
                            Group = ActionDescription.ActionGroup.DataHandling
                        }
                    })
            };

            // As in the seasonal schedule interval editor, the caller gets the result of
            // CreateItemDescription on the built object.
            return ret.CreateItemDescription();
        }
    }
}
