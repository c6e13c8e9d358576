/*
 * Registers a Hogia payroll integration and builds the editor for its settings.
 * HogiaPayrollServiceControl reports the system's identifier and supplies Swedish text resources.
 * It collects employment identifiers for the payroll's organizational units over the salary
 * period. It also creates HogiaPayrollService instances wired to local Bocif components looked up
 * by URI. HogiaPayrollEditor describes how HogiaPayrollOptions is edited: its fields, two child
 * editors for user selection and config, a save action, and a deserializer that falls back from
 * the current format to PayrollBaseOptions and then to defaults. The user selection and config
 * editors must already exist when the base configuration editor is built, because their
 * ComponentUri values are read during construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Reflection;

using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;




using Zalnebex.LanvoTo.ComponentBase;
using Zalnebex.LanvoTo.Component;
using static Zalnebex.LanvoTo.Component.LogObject;

using PRITANEX.Shared.Items;

using LanvoTo.Items;
using LanvoTo.Component;
using LanvoTo.Items.Rubberband;

using LanvoTo.FileExport.Formatting;
using LanvoTo.Component.Organization;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;
using LanvoTo.Transformations;

using LogLevel = Zalnebex.LanvoTo.Component.LogObject.Level;

namespace LanvoTo.Payroll.Hogia
{    
    public class HogiaPayrollServiceControl : PayrollBaseControl
    {        
        /// <summary>
        /// serviceUri goes to the base constructor and is also reported as the Uri in
        /// GetIdentifier, so both places always agree.
        /// </summary>
        private const String serviceUri = "LanvoTo.zalnebex.se/Payroll/Hogia";
        /// <summary>
        /// This constant and the two below are the keys CreatePayrollSystem uses to look up the
        /// local components handed to each new HogiaPayrollService.
        /// </summary>
        private const String resourceUri = "LanvoTo.zalnebex.se/Bocif/IResourceMembershipService";
        private const String employmentUri = "LanvoTo.zalnebex.se/Bocif/IEmploymentService";
        private const String contractServiceUri = "LanvoTo.zalnebex.se/Bocif/IContractService";

        public HogiaPayrollServiceControl():base(serviceUri)
        {
            // The editor URI set here is later extended with "/parameters" in
            // CreateBaseConfigurationEditor.
            UriEditor = "LanvoTo.zalnebex.se/Payroll/Hogia/Editor";
            Menu = "Lönesystem/Hogia";
            MenuTextId = "Text_Editor_Helper_Menu_Hogia";
            customAction = PayrollAction;
            ExcludeResources = true;
        }

        #region StaticSharedService implementation

        /// <summary>
        /// Languages resources is needed when instansiating an object
        /// </summary>
        protected override IEnumerable<LanguageResource> GetLanguageResources()
        {
            // This is an iterator, so nothing runs until the caller enumerates it. The sv-SE entry
            // from this component is yielded before any inherited resources.
            yield return new LanguageResource
            {
                Language = "sv-SE",
                ResourceManger = HogiaPayrollTxt.ResourceManager
            };

            foreach (var l in base.GetLanguageResources())
                yield return l;
        }
        #endregion
        #region Ipayroll implementation
        /// <summary>
        /// Returns the identifier for the payrollsystem. Used when selecting in the configurationeditors
        /// </summary>
        public override LanvoTo.Payroll.PayrollSystemTypeIdentifier GetIdentifier()
        {
            // The version comes from the assembly of the runtime type, so a subclass in another
            // assembly reports its own version, not this one's.
            PayrollSystemTypeIdentifier returnvalue = new PayrollSystemTypeIdentifier
                                                          {
                                                              Name = "Hogia Lön",
                                                              Uri = serviceUri,
                                                              Version = GetType().Assembly.GetName().Version.ToString(),
                                                          };
            return returnvalue;
        }

        /// <summary>
        /// Works in three stages. It picks the starting units, then resolves each unit found for
        /// the salary period to an internal organization id. Finally it gathers the employments of
        /// every such organization and returns their identifiers with duplicates removed.
        /// </summary>
        protected override List<LanvoTo.WebTime.Bocif.Identifier> GetResourceIds(IPayrollSystem payrollSystem)
        {
            // Used as a set: key and value are the same identifier, so ContainsKey decides
            // uniqueness through Identifier's equality and hash code.
            Dictionary<LanvoTo.WebTime.Bocif.Identifier, LanvoTo.WebTime.Bocif.Identifier> resourceIdList = new Dictionary<LanvoTo.WebTime.Bocif.Identifier, LanvoTo.WebTime.Bocif.Identifier>();

            List<int> organizationIdList = new List<int>();
            LanvoTo.Payroll.OrganizationalUnitEntry[] organizationalUnitEntries = null;
            // OUId wins over OrganizationalUnitList when both are set, and it is wrapped as a
            // single entry with IncludeSubUnits false, so only that unit is used.
            if (!ReferenceEquals(payrollSystem.OUId, null))
            {
                organizationalUnitEntries = new LanvoTo.Payroll.OrganizationalUnitEntry[]
                    {
                        new LanvoTo.Payroll.OrganizationalUnitEntry()
                            {
                                IncludeSubUnits = false,
                                OrganizationalUnit = new LanvoTo.WebTime.Bocif.OrganizationalUnit()
                                    {
                                        Id = payrollSystem.OUId
                                    }
                            }
                    };
            }
            else if (!ReferenceEquals(payrollSystem.OrganizationalUnitList, null))
            {
                organizationalUnitEntries = payrollSystem.OrganizationalUnitList;
            }
            else
            {
                // Throws an ArgumentException when neither OUId nor OrganizationalUnitList is set,
                // so a configuration with no unit selected produces no result at all.
                throw new ArgumentException("Ingen enhet vald");
            }
            // ToArray materializes the units for the salary period before looping, so the per-unit
            // lookups below run over a fixed snapshot.
            foreach (var group in GetOrganizationalUnits(payrollSystem.SalaryPeriod, organizationalUnitEntries).ToArray())
            {
                // Each found unit is looked up again by its own identifier for the same period.
                // Exactly one match is required, so a missing or ambiguous unit aborts the whole
                // call instead of being skipped.
                List<LanvoTo.WebTime.Bocif.OrganizationalUnit> employmens = GetOrganizationalUnits(group.Id.ToInternalIdentifier().ToIdentifierArray(), payrollSystem.SalaryPeriod, false);
                if (employmens.Count == 1)
                {
                    organizationIdList.Add(employmens[0].Id.ToInternalId().Value);
                }
                else
                {
                    // One bad unit therefore fails the entire resource list, not just that unit.
                    throw new ArgumentException("Antalet enheter var oväntat.");
                }
            }

            // The lookup key here is EmploymentService.ServiceUri rather than the employmentUri
            // constant used in CreatePayrollSystem.
            IEmploymentService employmentService = getLocalComponent<IEmploymentService>(EmploymentService.ServiceUri);
            List<LanvoTo.WebTime.Bocif.Employment> employmentList = new List<LanvoTo.WebTime.Bocif.Employment>();
            foreach (int organization in organizationIdList)
            {
                // Employments are fetched per organization for the salary period. A null result is
                // skipped, so an organization with no employments adds nothing.
                LanvoTo.WebTime.Bocif.Employment[] resourceList = employmentService.GetEmployments(OrganizationIdentifier.FromId(organization), null, payrollSystem.SalaryPeriod, true);
                if (!ReferenceEquals(resourceList, null))
                {
                    employmentList.AddRange(resourceList);
                }
            }
            foreach (var resource in employmentList)
            {
                LanvoTo.WebTime.Bocif.Identifier id = resource.Id.ToInternalIdentifier();
                // The same organization can be reached more than once, for example when two list
                // entries resolve to organization 5. Its employments are then fetched twice, but
                // each identifier is added only once.
                if (!resourceIdList.ContainsKey(id))
                {
                    resourceIdList.Add(id, id);
                }
            }

            // Returns the distinct identifiers as a new list. An empty list means the units had no
            // employments in the period.
            return resourceIdList.Values.ToList();
        }

        /// <summary>
        /// Active call to create your loon object. For the implementer this means
        /// overiding thethrough return value.
        /// </summary>
        public override IPayrollSystem CreatePayrollSystem(WebTime.Bocif.PayrollSystem configuration)
        {
            // Each call builds a fresh service from the given configuration and three components
            // looked up by URI. The transaction service is assigned through the object initializer
            // after the constructor has run, so the constructor cannot rely on it.
            IPayrollSystem returnvalue = new HogiaPayrollService(
                configuration,
                getLocalComponent<IResourceMembershipService>(resourceUri),
                getLocalComponent<IEmploymentService>(employmentUri),
                getLocalComponent<IContractService>(contractServiceUri))
             {
                 PayrollTransactionService = getLocalComponent<LanvoTo.WebTime.Bocif.IPayrollTransactionService>("LanvoTo.zalnebex.se/Bocif/IPayrollTransactionService")
             };
            return returnvalue;
        }

        /// <summary>
        /// Creating a clientinterface for editing base config parameters
        /// </summary>
        /// <remarks>String uri, string caption, List<SimpleClientEditorFieldGroup> fieldGroupList, List<ReferenceValueDescription> childEditors</remarks>
        public override SimpleClientInterface CreateBaseConfigurationEditor(IMaster master, IComponentManager cm,
            LogLevel logLevel, ulong logMask, SimpleClientEditor simpleClientUserSelectionEditor,
            SimpleClientEditor configEditor)
        {

            // The editor URI is UriEditor plus "/parameters". The two passed editors are read
            // inside Creator, so they must not be null.
            SimpleClientEditor simpleClientEditor = HogiaPayrollEditor.Creator(UriEditor + "/parameters", simpleClientUserSelectionEditor, configEditor);
            // Text ids in the editor resolve against the HogiaPayrollTxt resource set through this
            // default domain.
            simpleClientEditor.DefaultTextDomain = HogiaPayrollTxt.ResourceManager.BaseName;
            // The new interface is stored in the clientInterfaceBaseConfiguration field and
            // registered for localization before setup is called on it. The same instance is
            // returned.
            AddLocalizedClientInterface(clientInterfaceBaseConfiguration = new SimpleClientInterface(master, simpleClientEditor));
            clientInterfaceBaseConfiguration.setup(master, cm, logLevel, logMask);
            return clientInterfaceBaseConfiguration;
        }        
        #endregion
    }

    public class HogiaPayrollEditor
    {
        /// <summary>
        /// Static shortcut that builds a fresh HogiaPayrollEditor for each call. The instance holds
        /// no state of its own.
        /// </summary>
        public static SimpleClientEditor Creator(String uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
        {
            return new HogiaPayrollEditor().Create(uri, userSelectionEditor, configEditor);
        }

        public SimpleClientEditor Create(String uri, SimpleClientEditor userSelectionEditor, SimpleClientEditor configEditor)
        {
            // Both option types are registered with RegistrateExtraTypes before the description is
            // built, on every call to Create.
            RegistrateExtraTypes.Registrate(new[] { typeof(HogiaPayrollOptions) });
            RegistrateExtraTypes.Registrate(new[] { typeof(HogiaTransaction) });
            
            SimpleClientEditor returnvalue = new SimpleClientEditor()
            {
                ComponentUri = uri,
                Caption = "Löneöverföring Inställningar",
                CaptionTextId = "Text_Editor_Hogia_Caption",
                ToolTip = "ToolTip",
                ToolTipTextId = "Text_Editor_Hogia_Caption_ToolTip",
                DescriptionName = new StringValueDescription { Key = "NameX" },
                ItemName = delegate(object obj) 
                {
                    // The display name is the options' InstanceName. Passing anything that is not
                    // a HogiaPayrollOptions throws an InvalidCastException.
                    return new TSString(((HogiaPayrollOptions)obj).InstanceName);
                },
                ResourceTypeName = "LanvoTo.Payroll.Hogia.HogiaPayrollOptions",
                NewDefaultValues = delegate(object obj) 
                {
                    // Only a null argument is accepted, and it yields HogiaPayrollOptions.Default.
                    // Any non-null argument throws an ArgumentException. TryUpgradeDeserialize
                    // relies on the null case as its last fallback.
                    if (obj == null)
                        return HogiaPayrollOptions.Default;
                    throw new ArgumentException();
                },
                TryUpgradeDeserialize = delegate(SimpleClientEditor myEditor, String s)
                {
                    // The first attempt reads the text as the current HogiaPayrollOptions format.
                    // Any exception is swallowed so the older format can be tried next.
                    XmlSerializer serializer = new XmlSerializer(typeof(HogiaPayrollOptions));
                    StringReader sr = new StringReader(s);
                    try
                    {
                        return (HogiaPayrollOptions)serializer.Deserialize(sr);
                    }
                    catch (Exception)
                    {
                        /* Nothing to do.*/
                    }

                    // The second attempt reads the same text as PayrollBaseOptions, using a new
                    // StringReader because the first one may already be consumed.
                    serializer = new XmlSerializer(typeof(PayrollBaseOptions));
                    sr = new StringReader(s);
                    try
                    {
                        PayrollBaseOptions res = (PayrollBaseOptions)serializer.Deserialize(sr);
                        // Upgrades base options by copying Config, InstanceName and UserSelection
                        // and setting TransactionType to HogiaTransaction.Default. For example,
                        // XML saved as PayrollBaseOptions with InstanceName "A" comes back as
                        // HogiaPayrollOptions named "A" with the default transaction type.
                        HogiaPayrollOptions res2 = new HogiaPayrollOptions()
                        {
                            Config = res.Config,
                            InstanceName = res.InstanceName,
                            UserSelection = res.UserSelection,
                            TransactionType = HogiaTransaction.Default
                        };
                        return res2;
                    }
                    catch (Exception)
                    {
                        /* Nothing to do.*/
                        if (myEditor.NewDefaultValues == null)
                            throw;
                        // When both formats fail, default options are returned, so an unreadable
                        // setting is silently replaced by defaults. Only when the editor has no
                        // NewDefaultValues does the second parse exception propagate, through
                        // throw;.
                        return myEditor.NewDefaultValues(null);
                    }
                },
                FieldGroupList = 
                    new List<SimpleClientEditorFieldGroup>(
                        new[]
                            {
                                new SimpleClientEditorFieldGroup()
                                    {
                                        // The single group holds five fields: a hidden identity
                                        // dummyId, InstanceName, the nested path
                                        // TransactionType.TransactionType, and the hidden
                                        // UserSelection and Config references. UserSelection and
                                        // Config are edited through the child editors.
                                        GroupName = "Inställningar",
                                        GroupNameTextId = "Text_Editor_Hogia_GroupName",
                                        ToolTip = "toolTip",
                                        ToolTipTextId = "Text_Editor_Hogia_GroupName_ToolTip",
                                        Collapsed = false,
                                        FieldList = new List<SimpleClientEditorFieldDescription>(
                                           new[]
                                           {
                                                 new SimpleClientEditorFieldDescription()
                                                                    {
                                                                        // This hidden Int32 field is marked IsIdentity,
                                                                        // while every other field in the group has
                                                                        // IsIdentity false or unset.
                                                                        ResourceTypeName = "LanvoTo.Payroll.Hogia.HogiaPayrollOptions",
                                                                        FieldName = "dummyId",
                                                                        TSValueTypeName = "PRITANEX.Shared.Items.TSInt32",
                                                                        ValueDescription = new Int32ValueDescription
                                                                            {
                                                                                Hidden = true,
                                                                                IsIdentity = true
                                                                            }
                                                                    },
                                                 new SimpleClientEditorFieldDescription()
                                                           {
                                                               ResourceTypeName = "LanvoTo.Payroll.Hogia.HogiaPayrollOptions",
                                                               FieldName = "InstanceName",
                                                               TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                                                ValueDescription = new StringValueDescription {
                                                                        IsIdentity = false,
                                                                        ToolTip = "toolTip",
                                                                        ToolTipTextId = "Text_Editor_Hogia_InstanceName_ToolTip",
                                                                        Label = "Namn",
                                                                        LabelTextId = "Text_Editor_Hogia_InstanceName",
                                                                        Hidden = false,
                                                                        Nullable = false,
                                                                        DefaultValue =  new TSString("defaultValue"),
                                                                        MinLen = 0,
                                                                        MaxLen = 4000
                                                                        }
                                                                
                                                           },
                                                new SimpleClientEditorFieldDescription()
                                                   {
                                                       ResourceTypeName = "LanvoTo.Payroll.Hogia.HogiaPayrollOptions",
                                                       FieldName = "TransactionType.TransactionType",
                                                       TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                                                        ValueDescription = new StringValueDescription {
                                                                IsIdentity = false,
                                                                ToolTip = "Anger vilket filformat som skall genereras. Giltiga värden är: 214002, 214005 och 214006",
                                                                ToolTipTextId = "Text_Editor_Hogia_TransactionType_ToolTip",
                                                                Label = "Transaktionstyp/filformat",
                                                                LabelTextId = "Text_Editor_Hogia_TransactionType",
                                                                Hidden = false,
                                                                Nullable = false,
                                                                DefaultValue =  new TSString("defaultValue"),
                                                                MinLen = 0,
                                                                MaxLen = 4000
                                                                }
                                                        
                                                   },
                                                new SimpleClientEditorFieldDescription()
                                                   {
                                                       ResourceTypeName = "LanvoTo.Payroll.Hogia.HogiaPayrollOptions",
                                                       FieldName = "UserSelection",
                                                       TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                                       KeyValueList = "UserSelection",
                                                       GetChildValues = delegate(object obj) 
                                                                        {
                                                                            // Returns a list with zero or one item: the
                                                                            // UserSelection when it is set, otherwise an empty
                                                                            // list. The child editor therefore sees either
                                                                            // nothing or a single selection.
                                                                            var returnvalue1 = new List<Object>();
                                                                            if (!ReferenceEquals(((HogiaPayrollOptions)obj).UserSelection, null))
                                                                            {
                                                                                PayrollBaseSelection usel =
                                                                                       ((HogiaPayrollOptions)obj).UserSelection;
                                                                                returnvalue1.Add(usel);
                                                                            }
                                                                            return returnvalue1;
                                                                        },
                                                        ValueDescription = new ReferenceValueDescription { 
                                                         Hidden = true,
                                                         Predicate = new PredicateCollection(new Relation[]{})},
                                                                                                                   

                                                        ChildEditor = userSelectionEditor
                                                   },
                                                   new SimpleClientEditorFieldDescription()
                                                   {
                                                       ResourceTypeName = "LanvoTo.Payroll.Hogia.HogiaPayrollOptions",
                                                       FieldName = "Config",
                                                       TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                                       KeyValueList = "Config",
                                                       GetChildValues = delegate(object obj) 
                                                                        {
                                                                            // Same pattern as for UserSelection: the Config
                                                                            // object when it is set, otherwise an empty list.
                                                                            var returnvalue12 = new List<Object>();
                                                                            if (!ReferenceEquals(((HogiaPayrollOptions)obj).Config, null))
                                                                            {
                                                                                PayrollBaseConfig usel =
                                                                                       ((HogiaPayrollOptions)obj).Config;
                                                                                returnvalue12.Add(usel);
                                                                            }
                                                                            return returnvalue12;
                                                                        },
                                                        ValueDescription = new ReferenceValueDescription { 
                                                         Hidden = true,
                                                         Predicate = new PredicateCollection(new Relation[]{})},
                                                                                                                   

                                                        ChildEditor = configEditor
                                                    }
                                                   
                                           }
                                        )
                                    }
                        }),
                ChildEditors = new List<ReferenceValueDescription>(
                    new[] 
                    {
                        new ReferenceValueDescription {
                            // Both child editor URIs are read here, so Create throws a
                            // NullReferenceException if either passed editor is null. Their
                            // KeyValueList names match the KeyValueList values in the field
                            // descriptions above.
                            Uri = userSelectionEditor.ComponentUri,
                            KeyValueList = "UserSelection",
                            One2Many = false,
                            Predicate = new PredicateCollection(new Relation[]{})
                        },
                        new ReferenceValueDescription {
                            Uri = configEditor.ComponentUri,
                            KeyValueList = "Config",
                            One2Many = false,
                            Predicate = new PredicateCollection(new Relation[]{})
                        },
                    }),
                DetailedChildEditors = new List<ReferenceValueDescription>(new ReferenceValueDescription[0]),
                ActionList = new List<ActionDescription>(new[]
                {
                    new ActionDescription()
                    {
                        // Save is the only action and belongs to the Ok group. ActOnPreloaded is
                        // set on it.
                        Label = "Spara",
                        LabelTextId = "Text_Editor_Hogia_Save",
                        Group = ActionDescription.ActionGroup.Ok,
                        ActOnPreloaded = true  
                    }
                })
            };
            // The caller receives whatever CreateItemDescription returns for this editor, not the
            // object built above.
            return returnvalue.CreateItemDescription();;
        }
    }
}
