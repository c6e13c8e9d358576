/*
 * Builds the client editor description for contracts of one contract type, the type given to the
 * constructor. Create assembles a SimpleClientEditor whose service descriptions send reads, adds,
 * updates, deletes and prints to IContractService through the static parameter delegates. Iterator
 * and IteratorPredicate narrow the returned Contract arrays to this type. The type name in
 * contractTypeIdentifier is used both by these filters and by NewDefaultValues, so a newly created
 * contract passes the same filter. Optional child editors for contract options and registration
 * reason groups are wired into the field list and the detailed child editors.
 */
using PRITANEX.Shared.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Component.Organization.Items.Services;
using LanvoTo.Component.Reports;
using LanvoTo.Contracts;
using LanvoTo.Items.Rubberband;
using LanvoTo.Rule.Base;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using Zalnebex.LanvoTo.Component;
using ReportHelper = LanvoTo.Component.Reports.ReportHelper;

namespace LanvoTo.Contract.Base
{
    using Contract = LanvoTo.WebTime.Bocif.Contract;

    /// <summary>
    /// The static delegates below hold no type-specific state and are shared by every instance;
    /// only Iterator, IteratorPredicate and Create depend on the identifier held per instance.
    /// </summary>
    public class ContractTypeEditorHelper
    {
        /// <summary>
        /// Its Name is compared with Contract.Type when filtering and is written into Type for new
        /// contracts.
        /// </summary>
        LanvoTo.Contracts.ContractTypeIdentifier contractTypeIdentifier;

        public ContractTypeEditorHelper(LanvoTo.Contracts.ContractTypeIdentifier contractTypeIdentifier)
        {
            this.contractTypeIdentifier = contractTypeIdentifier;
        }

        /// <summary>
        /// Casts directly to Contract, so any other resource type throws InvalidCastException
        /// rather than yielding an empty name.
        /// </summary>
        static ToItemName toItemName = (object r) => { return new TSString(((Contract)r).Name); };

        static ToItemIsHidden toItemIsHidden = (object r) => { return new TSBool(((Contract)r).IsHidden);};

        /// <summary>
        /// The predicate argument is ignored; the service always receives the default organization,
        /// a null middle argument and the Test view period.
        /// </summary>
        static ServiceParametersGet serviceParametersGet = (object resourcePredicate) =>
        {
            return new object[] { OrganizationIdentifier.Default, null, MyViewPeriod.Test };
        };

        /// <summary>
        /// Identical to the plain get parameters; narrowing to a single contract happens afterwards
        /// in IteratorPredicate, not in the service call.
        /// </summary>
        static ServiceParametersGet serviceEditParametersGet = (object resourcePredicate) =>
        {
            return new object[] { OrganizationIdentifier.Default, null, MyViewPeriod.Test };
        };

        /// <summary>
        /// The contract goes in the middle slot; a resource that is not a Contract becomes null
        /// through the as cast.
        /// </summary>
        static ServiceParametersAdd serviceParametersAdd = (object resource) =>
        {
            Contract contract = resource as Contract;
            return new object[] { OrganizationIdentifier.Default, contract, MyViewPeriod.Test };
        };

        /// <summary>
        /// Maps the contract's external Id to an internal int; when ToInternalId yields null, the
        /// identity is TSIdent.Null() instead of a numbered ident.
        /// </summary>
        static GetIdentityFromResource getIdentityFromResource = (object r) =>
        {
            Contract contract = r as Contract;
            int? id = IdentifierTransformations.ToInternalId(contract.Id);
            if (id != null)
                return new TSIdent(id.Value);
            return TSIdent.Null();
        };

        /// <summary>
        /// The Item argument is ignored; only the edited contract is passed, between the same
        /// organization and view period values.
        /// </summary>
        static ServiceParametersUpdate serviceParametersUpdate = (Item item, object resource) =>
        {
            Contract contract = resource as Contract;
            return new object[] { OrganizationIdentifier.Default, contract, MyViewPeriod.Test };
        };

        /// <summary>
        /// Delete sends the converted identifier rather than the contract object itself.
        /// </summary>
        static ServiceParametersDelete serviceParametersDelete = (object resource) =>
        {
            return new object[] { OrganizationIdentifier.Default, IdentifierTransformations.ToInternalIdentifier(((Contract)resource).Id), MyViewPeriod.Test };
        };

        /// <summary>
        /// Flattens the items into sections starting at level 0 with no parent, then renders them
        /// as a text report with page breaks.
        /// </summary>
        static ItemToPdf itemToPdf = (IComponentManager componentManager, ItemDescription itemDescription, List<Item> items) =>
        {
            ItemToSections itemToSections = new ItemToSections();
            List<Section> Sections = new List<Section>();
            itemToSections.AsSection(0, Sections, null, componentManager, itemDescription, items);
            return ReportHelper.GenerateTextReportWithPageBreak(Sections);
        };

        /// <summary>
        /// Copies each registration reason group into a new list; a null RegistrationReasons gives
        /// an empty list rather than null.
        /// </summary>
        static GetChildValues getReasonGroupChildValues = (object r) =>
        {
            var result = new List<object>();
            if (((Contract)r).RegistrationReasons != null)
            {
                Contract contract = r as Contract;
                foreach (ContractReasonGroup contractReasonGroup in contract.RegistrationReasons)
                {
                    result.Add(contractReasonGroup);
                }
            }
            return result; ;
        };

        /// <summary>
        /// Yields lazily, so filtering runs only when the caller enumerates. Example: contracts of
        /// types A, B, A with identifier Name A yield the first and third.
        /// </summary>
        public IEnumerable<object> Iterator(object result)
        {
            Contract[] array = result as Contract[];
            foreach (Contract contract in array)
            {
                if (contract.Type.Equals(contractTypeIdentifier.Name))
                    yield return contract;
            }
        }

        /// <summary>
        /// A contract matches only if both its type and its internal id agree with the query
        /// contract. The ids are nullable ints, so two ids that both convert to null also compare
        /// equal.
        /// </summary>
        public IEnumerable<object> IteratorPredicate(object resourcePredicate, object result)
        {
            Contract queryContract = resourcePredicate as Contract;
            Contract[] array = result as Contract[];
            foreach (Contract contract in array)
            {
                if (contract.Type.Equals(contractTypeIdentifier.Name) &&
                    IdentifierTransformations.ToInternalId(contract.Id) == IdentifierTransformations.ToInternalId(queryContract.Id))
                    yield return contract;
            }
        }

        /// <summary>
        /// Maps each rule to a RuleConfig, with Options as Config and Type as Uri, keeping the
        /// order of contract.Rules.
        /// </summary>
        LanvoTo.Contracts.RuleConfig[] CreateRuleConfigs(Contract contract)
        {
            List<LanvoTo.Contracts.RuleConfig> result = new List<LanvoTo.Contracts.RuleConfig>();
            foreach (ContractRule rule in contract.Rules)
            {
                result.Add(new LanvoTo.Contracts.RuleConfig() { Config = rule.Options, Uri = rule.Type });
            }
            return result.ToArray();
        }

        /// <summary>
        /// Convenience overload that passes string.Empty as the menu text id.
        /// </summary>
        public SimpleClientEditor Create(string editorUri, string menu, SimpleClientEditor contractConfigEditor, SimpleClientEditor contractReasonGroupEditor)
        {
            return Create(editorUri, menu, string.Empty, contractConfigEditor, contractReasonGroupEditor);
        }
        public SimpleClientEditor Create(string editorUri, string menu, string menuTextId, SimpleClientEditor contractConfigEditor, SimpleClientEditor contractReasonGroupEditor)
        {
            SimpleClientEditor result = new SimpleClientEditor();
            result.Menu = menu;
            result.MenuTextId = menuTextId;
            result.ComponentUri = editorUri;

            // The literal caption and tooltip come with text ids, which are set even where the
            // literal tooltip is empty.
            result.Caption = "Avtal";
            result.CaptionTextId = "Text_Editor_Caption";
            result.ToolTip = "";
            result.ToolTipTextId = "Text_Editor_ToolTip";
            result.DescriptionName = new PRITANEX.Shared.Items.StringValueDescription();

            result.ItemName = toItemName;
            result.ItemIsHidden = toItemIsHidden;
            // Only create, read and update rights are granted here.
            result.RightsAttributes = new[]
            {RightsAttribute.Create,
            RightsAttribute.Read,
            RightsAttribute.Update};

            // The first get lists every contract of this type through Iterator. The second fetches
            // the same list but keeps a single contract through IteratorPredicate, keyed by the Id
            // argument field.
            result.ServiceGets = new[] {
                new ServiceDescriptionGet() {
                     Interface = typeof(IContractService),
                     Parameters = serviceParametersGet,
                     MethodName = "GetContracts",
                     GetIterator = Iterator
                },
                new ServiceDescriptionGet()
                {
                    Interface = typeof(IContractService),
                    Parameters = serviceEditParametersGet,
                    FieldPath = new FieldDescription(){ResourceTypeName = "LanvoTo.WebTime.Bocif.Contract"},
                    MethodName = "GetContracts",
                    GetIteratorPredicate = IteratorPredicate,
                    ArgumentFieldDescriptions = new SimpleClientEditorFieldDescription[]
                    {
                        new SimpleClientEditorFieldDescription(
                            )
                        {
                           // Declares the Id field as the argument used to pick the contract in
                           // the predicate get.
                           ResourceTypeName = "LanvoTo.WebTime.Bocif.Contract",
                           FieldName = "Id",
                           TSValueTypeName = "M3.Shared.Items.TSIdent",
                           ValueDescription = new IdentValueDescription()
                        },
                   }
                }
            };

            // After CreateContract, GetIdentity turns the resource into the identity the editor
            // uses to track the new item.
            result.ServiceDescriptionAdd = new ServiceDescriptionAdd()
            {
                Interface = typeof(IContractService),
                MethodName = "CreateContract",
                Parameters = serviceParametersAdd,
                GetIdentity = getIdentityFromResource
            };

            result.ServiceDescriptionUpdate = new ServiceDescriptionUpdate()
            {
                Interface = typeof(IContractService),
                MethodName = "UpdateContract",
                Parameters = serviceParametersUpdate
            };

            result.ServiceDescriptionDelete = new ServiceDescriptionDelete()
            {
                Interface = typeof(IContractService),
                MethodName = "DeleteContract",
                Parameters = serviceParametersDelete
            };

            // ItemToPdf builds the printed report locally from the items through the itemToPdf
            // delegate.
            result.ServiceDescriptionPrint = new ServiceDescriptionPrint()
            {
                Interface = typeof(IContractService),
                MethodName = "Det här var nog inte riktigt mening.",
                ItemToPdf = itemToPdf
            };

            // Prepares a new contract with a placeholder name and this helper's type name, so
            // Iterator includes it. Options is cleared, so the Options child getter falls back to
            // default values.
            result.NewDefaultValues = (object r) =>
            {
                Contract contract = r as Contract;
                contract.Name = "<Ange avtalsnamn>";
                contract.Type = contractTypeIdentifier.Name;
                contract.Options = null;
                return contract;
            };
            result.ResourceTypeName = "LanvoTo.WebTime.Bocif.Contract";
            // A single group holds every field; later additions append to FieldGroupList[0],
            // giving the order Id, IsHidden, Name, Options, Type, RegistrationReasons.
            result.FieldGroupList = new List<SimpleClientEditorFieldGroup>()
            {
                new SimpleClientEditorFieldGroup()
                {
                    GroupName = "Namn",
                    GroupNameTextId = "Text_Editor_GroupName",
                    ToolTip = "Ange namnet på det här avtalet.",
                    ToolTipTextId = "Text_Editor_ToolTipGroupName",
                    Collapsed = false,
                    FieldList = new List<SimpleClientEditorFieldDescription>()
                    {
                        new SimpleClientEditorFieldDescription(
                            )
                        {
                           // The hidden identity field that ties editor items to Contract.Id.
                           ResourceTypeName = "LanvoTo.WebTime.Bocif.Contract",
                           FieldName = "Id",
                           TSValueTypeName = "M3.Shared.Items.TSIdent",
                           ValueDescription = new IdentValueDescription()
                           {
                               IsIdentity = true,
                               Hidden = true,
                           }
                        },
                        new SimpleClientEditorFieldDescription(
                            )
                        {
                           ResourceTypeName = "LanvoTo.WebTime.Bocif.Contract",
                           FieldName = "IsHidden",
                           TSValueTypeName = "M3.Shared.Items.TSBool",
                           ValueDescription = new IdentValueDescription()
                           {
                               IsIdentity = false,
                               Hidden = true,
                           }
                        },
                        new SimpleClientEditorFieldDescription(
                            )
                        {
                           ResourceTypeName = "LanvoTo.WebTime.Bocif.Contract",
                           FieldName = "Name",
                           TSValueTypeName = "M3.Shared.Items.TSString",
                           ValueDescription = new StringValueDescription()
                           {
                               Label = "Namn",
                               LabelTextId = "Text_Editor_Name",
                               ToolTip = "Ange namnet på avtalet.",
                               ToolTipTextId = "Text_Editor_ToolTipName",
                               Hidden = false,
                               Nullable = false,
                               DefaultValue = new TSString("defaultValue"),
                               MinLen = 0,
                               MaxLen = 4000
                           }
                        },
                    }
                },
            };

            // With a config editor, Options is edited as a child item list; without one, it is
            // shown as a read-only string.
            if (contractConfigEditor != null)
            {
                result.FieldGroupList[0].FieldList.Add(
                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.Contract",
                            FieldName = "Options",
                            FieldName_ReferenceMapCollection = "References",
                            TSValueTypeName = "M3.Shared.Items.TSItemList",
                            KeyValueList = "Options",
                            GetChildValues = (object r) =>
                            {
                                var childValues = new List<object>();
                                if (((Contract)r).Options != null)
                                {
                                    // The stored Options string is turned into the child editor's
                                    // object, so the list always holds exactly one element.
                                    object value = contractConfigEditor.Deserialize(((Contract)r).Options);
                                    childValues.Add(value);
                                }
                                else
                                {
                                    // With no stored options, the child editor's default values
                                    // fill the single slot.
                                    childValues.Add(contractConfigEditor.NewDefaultValues(null));
                                }
                                return childValues;
                            },
                            SetChildValue = (object r) =>
                            {
                                // A null child value is stored as an empty string; otherwise the
                                // child editor's serialized form is cast to string, so Serialize
                                // must return a string.
                                string value = string.Empty;
                                if (r != null)
                                {
                                    object serialized = contractConfigEditor.Serialize(r);
                                    value = (string)serialized;
                                }
                                return value;
                            },
                            ChildEditor = contractConfigEditor,
                            ValueDescription = new ReferenceValueDescription()
                            {
                                Hidden = true,
                                Predicate = new PredicateCollection()
                            }
                        });
            }
            else
            {
                // Read-only text field that shows the raw Options string when no config editor is
                // supplied.
                result.FieldGroupList[0].FieldList.Add(
                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.Contract",
                            FieldName = "Options",
                            TSValueTypeName = "M3.Shared.Items.TSString",
                            IsReadonly = true,
                            ValueDescription = new StringValueDescription()
                            {
                                ToolTip = "toolTip",
                                Label = "Config",
                                Hidden = false,
                                Nullable = false,
                                DefaultValue = new TSString("defaultValue"),
                                MinLen = 0,
                                MaxLen = 4000
                            }
                        });
            }

            // Type is hidden and read-only; it keeps the value set by NewDefaultValues, which the
            // type filters rely on.
            result.FieldGroupList[0].FieldList.Add(
                new SimpleClientEditorFieldDescription()
                {
                    ResourceTypeName = "LanvoTo.WebTime.Bocif.Contract",
                    FieldName = "Type",
                    TSValueTypeName = "M3.Shared.Items.TSString",
                    IsReadonly = true,
                    ValueDescription = new StringValueDescription()
                    {
                        ToolTip = "Namnet på kontraktsmodellen.",
                        Label = "Kontraktsmodellnamn",
                        Hidden = true,
                        Nullable = false,
                        DefaultValue = new TSString("defaultValue"),
                        MinLen = 0,
                        MaxLen = 4000
                    }
                }
            );

            // Reason groups are edited through contractReasonGroupEditor as a child list.
            // ResetIdentityOnNewFrom is false, so their identities are not reset when a new item
            // is created from an existing one.
            result.FieldGroupList[0].FieldList.Add(
                        new SimpleClientEditorFieldDescription()
                        {
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.Contract",
                            FieldName = "RegistrationReasons",
                            TSValueTypeName = "M3.Shared.Items.TSItemList",
                            KeyValueList = "RegistrationReasons",
                            GetChildValues = getReasonGroupChildValues,
                            ChildEditor = contractReasonGroupEditor,
                            ResetIdentityOnNewFrom = false,
                            ValueDescription = new ReferenceValueDescription()
                            {
                                Hidden = true,
                                Predicate = new PredicateCollection()
                            }
                        });

            // When a config editor is given, both child editors are listed, so
            // contractReasonGroupEditor must then be non-null or reading its ComponentUri throws.
            // Without a config editor, the list is empty and the reason group editor is not listed
            // here either.
            result.DetailedChildEditors = contractConfigEditor == null ?
                    new List<ReferenceValueDescription>() :
                    new List<ReferenceValueDescription>() {
                                new ReferenceValueDescription(){
                                    Uri = contractConfigEditor.ComponentUri,
                                    KeyValueList = "Options",
                                    One2Many = false,
                                    Predicate = new PredicateCollection()
                                },
                                new ReferenceValueDescription(){
                                    Uri = contractReasonGroupEditor.ComponentUri,
                                    KeyValueList = "RegistrationReasons",
                                    One2Many = true,
                                    Predicate = new PredicateCollection()
                                },
                    };
            // No plain child editors or actions are declared; the children are reached through the
            // field list and DetailedChildEditors.
            result.ChildEditors = new List<ReferenceValueDescription>();

            result.ActionList = new List<ActionDescription>();
            // The caller receives what CreateItemDescription returns, called only after every
            // property above has been set.
            SimpleClientEditor contractEditor = result.CreateItemDescription();
            return contractEditor;
        }
    }
}
