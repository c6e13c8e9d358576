/*
 * Builds the editor description that a client UI uses to list, create, update and delete the
 * CalcEngine records of a single engine type, all through IBocifService<CalcEngine>. The type is
 * fixed by the identifier passed to the constructor. Create assembles one SimpleClientEditor from
 * delegates that wrap service calls, the field layout and default values, then returns the result
 * of CreateItemDescription. Both list services call GetAll and then filter the returned array
 * through Iterator or IteratorPredicate, so records of other engine types are dropped. An optional
 * child editor handles the Settings value, converting it to and from a string.
 */
using System;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using PRITANEX.Shared.Items;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using LanvoTo.Contracts;

namespace LanvoTo.CalcEngine.Base
{
    /// <summary>
    /// Helper class för att skapa ItemDescription för Bocifs CalcEngine.
    /// </summary>
    public class CalcEngineTypeEditorHelper
    {
        /// <summary>
        /// Its Name is the engine type this helper handles: it is written into new records by
        /// NewDefaultValues and compared against each record's Type in Iterator and
        /// IteratorPredicate.
        /// </summary>
        private CalcEngineTypeIdentifier calcEngineTypeIdentifier;

        /// <summary>
        /// Createrar en ny CalcEngineTypeEditorHelper objekt.
        /// </summary>
        /// <param name="calcEngineTypeIdentifier"></param>
        public CalcEngineTypeEditorHelper(CalcEngineTypeIdentifier calcEngineTypeIdentifier)
        {
            // The value is stored without a null check, so a null identifier only fails later,
            // when its Name is first read by a delegate or an iterator.
            this.calcEngineTypeIdentifier = calcEngineTypeIdentifier;
        }

        /// <summary>
        /// Createrar en LanvoTo.Items.Rubberband.SimpleClientEditor object som hanterar en CalcEngine.
        /// </summary>
        /// <param name="editorUri">Editor uri</param>
        /// <param name="menu">Meny</param>
        /// <param name="contractConfigEditor">Editor för config info</param>
        /// <returns>LanvoTo.Items.Rubberband.SimpleClientEditor object</returns>
        public SimpleClientEditor Create(string editorUri, string menu, SimpleClientEditor contractConfigEditor)
        {
            // Passes an empty string as the menu text id, so both overloads produce the same
            // editor apart from that one property.
            return Create(editorUri, menu, string.Empty, contractConfigEditor);
        }

        /// <summary>
        /// Createrar en LanvoTo.Items.Rubberband.SimpleClientEditor object som hanterar en CalcEngine.
        /// </summary>
        /// <param name="editorUri">Editor uri</param>
        /// <param name="menu">Meny</param>
        /// <param name="menuTextId">Id för menytext</param>
        /// <param name="contractConfigEditor">Editor för config info</param>
        /// <returns>LanvoTo.Items.Rubberband.SimpleClientEditor object</returns>
        public SimpleClientEditor Create(string editorUri, string menu, string menuTextId, SimpleClientEditor contractConfigEditor)
        {
            #region Create SimpleClientEditor
            SimpleClientEditor simpleClientEditor = new SimpleClientEditor()
            {
                Menu = menu,
                MenuTextId = menuTextId,
                ComponentUri = editorUri,
                Caption = "Beräkningsmodell för projekt",
                CaptionTextId = "Text_Editor_Caption",
                ToolTip = "",

                DescriptionName = new StringValueDescription(),
                ItemName = new ToItemName(
                                    (r) =>
                                    {
                                        // Uses a direct cast, so a resource that is not a
                                        // CalcEngine throws InvalidCastException instead of
                                        // producing a name.
                                        return new TSString(((LanvoTo.WebTime.Bocif.CalcEngine)(r)).Name);
                                    }),
            };
            #endregion

            #region Meny rättigheter
            simpleClientEditor.RightsAttributes =
                new RightsAttribute[]
                {
                    RightsAttribute.View, 
                    RightsAttribute.Edit, 
                    RightsAttribute.Create
                };
            #endregion
            
            #region Get services
            // Both entries call the same GetAll method with the same arguments. The first keeps
            // every record of this engine type through Iterator. The second also takes an Id
            // argument and keeps only the matching record through IteratorPredicate.
            simpleClientEditor.ServiceGets = new ServiceDescriptionGet[]
            {
                // Första servicen hämtar alla CalcEngine's
                new ServiceDescriptionGet()
                {
                    // IBocifSystem och dessutom metoden GetAll i Bocif systemet hämtar alla CalcEngine's
                    Interface = typeof(IBocifService<LanvoTo.WebTime.Bocif.CalcEngine>),
                    Parameters = (resourcePredicate) =>
                    {
                        // The resourcePredicate argument is ignored, so every call fetches all
                        // records and all narrowing happens afterwards in the iterator.
                        return new object[]
                        {
                            OrganizationIdentifier.Default,
                            ViewPeriod.Always,
                            "CalcEngineScheduleIntervalTypeReference"
                        };
                    },
                    MethodName = "GetAll",
                    GetIterator = Iterator
                },
                // Andra servicen som hämtar CalcEngine's med ett visst Id.
                new ServiceDescriptionGet()
                {
                    // IBocifSystem och dessutom metoden GetAll i Bocif systemet hämtar alla CalcEngine's
                    Interface = typeof(IBocifService<LanvoTo.WebTime.Bocif.CalcEngine>),
                    Parameters = (resourcePredicate) =>
                    {
                        return new object[]
                        {
                            OrganizationIdentifier.Default,
                            ViewPeriod.Always,
                            "CalcEngineScheduleIntervalTypeReference"
                        };
                    },
                    FieldPath = new FieldDescription()
                    {
                        ResourceTypeName = "LanvoTo.WebTime.Bocif.CalcEngine"
                    },
                    MethodName = "GetAll",
                    GetIteratorPredicate = IteratorPredicate,
                    ArgumentFieldDescriptions = new SimpleClientEditorFieldDescription[]
                    { 
                        // Bygger upp ett Filter (predicate).
                        new SimpleClientEditorFieldDescription()
                        {
                            // Declares Id, typed as TSIdent, as the single argument field. The
                            // record built from it reaches IteratorPredicate as resourcePredicate,
                            // and only its Id is read there.
                            ResourceTypeName = "LanvoTo.WebTime.Bocif.CalcEngine",
                            FieldName = "Id",
                            TSValueTypeName = "PRITANEX.Shared.Items.TSIdent",
                            ValueDescription = new IdentValueDescription()
                        },
                    }
                }
            };
            #endregion

            #region Add service
            simpleClientEditor.ServiceDescriptionAdd = new ServiceDescriptionAdd()
            {
                Interface = typeof(IBocifService<LanvoTo.WebTime.Bocif.CalcEngine>),
                MethodName = "Create",
                Parameters = (resource) =>
                {
                    // The `as` cast gives null for a resource that is not a CalcEngine, and that
                    // null is passed on to Create unchanged instead of failing here.
                    LanvoTo.WebTime.Bocif.CalcEngine calcEngine = resource as LanvoTo.WebTime.Bocif.CalcEngine;
                    return new object[]
                    {
                        LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default,
                        calcEngine,
                        ViewPeriod.Always
                    };
                },
                GetIdentity = (r) =>
                {
                    // A resource that is not a CalcEngine becomes null here, and the Id access on
                    // the next step then throws NullReferenceException.
                    LanvoTo.WebTime.Bocif.CalcEngine calcEngine = r as LanvoTo.WebTime.Bocif.CalcEngine;

                    // ToInternalId returns an int?, so a record without an internal id yields
                    // TSIdent.Null() instead of a numeric identity.
                    int? internalId = calcEngine.Id.ToInternalId();
                    if (internalId.HasValue)
                        return new TSIdent(internalId.Value);
                    else
                        return TSIdent.Null();
                }
            };
            #endregion

            #region Update service
            simpleClientEditor.ServiceDescriptionUpdate = new ServiceDescriptionUpdate()
            {
                Interface = typeof(IBocifService<LanvoTo.WebTime.Bocif.CalcEngine>),
                MethodName = "Update",
                Parameters = (item, resource) =>
                {
                    // The item argument is not used. The array order is organization, the edited
                    // resource, the literal "Not used", then the view period, so Update receives
                    // four arguments where Create receives three.
                    return new object[]
                    {
                        LanvoTo.WebTime.Bocif.OrganizationIdentifier.Default,
                        // resource - kontraktet
                        resource,
                        "Not used",
                        // viewPeriod 
                        ViewPeriod.Always
                    };
                }
            };
            #endregion

            #region Delete Service
            simpleClientEditor.ServiceDescriptionDelete = new ServiceDescriptionDelete()
            {
                Interface = typeof(IBocifService<LanvoTo.WebTime.Bocif.CalcEngine>),
                MethodName = "Delete",
                Parameters = (resource) =>
                {
                    // Unlike the add and default-value delegates this uses a direct cast, so a
                    // wrong type throws InvalidCastException. Delete gets the id converted by
                    // ToInternalIdentifier, not the whole record.
                    LanvoTo.WebTime.Bocif.CalcEngine calcEngine = (LanvoTo.WebTime.Bocif.CalcEngine)resource;

                    return new object[]
                    {
                        OrganizationIdentifier.Default,
                        calcEngine.Id.ToInternalIdentifier(),
                        ViewPeriod.Always
                    };
                }
            };
            #endregion
            
            #region ItemDescription default värden
            // Changes the passed object in place and returns the same instance. Setting Type from
            // the identifier means a new record passes the type filter in Iterator once it is
            // saved.
            simpleClientEditor.NewDefaultValues =
                (r) =>
                {
                    LanvoTo.WebTime.Bocif.CalcEngine calcEngine = r as LanvoTo.WebTime.Bocif.CalcEngine;
                    calcEngine.Name = "<Ange beräkningmodellen>";
                    calcEngine.Type = calcEngineTypeIdentifier.Name;
                    // A null Settings makes GetChildValues ask the config editor for fresh default
                    // values, not deserialize anything.
                    calcEngine.Settings = null;

                    return calcEngine;
                };
            #endregion

            #region Resource type name för objektet som ska editeras
            // The same type name string is repeated on every field description below; they are
            // expected to stay equal to it.
            simpleClientEditor.ResourceTypeName = "LanvoTo.WebTime.Bocif.CalcEngine";
            #endregion
            
            #region Definerar fält i editor-en
            // A single group holds four fields in display order: the hidden identity Id, the
            // editable Name, Settings, and the read-only Type. How Settings is shown depends on
            // whether a config editor was supplied.
            List<SimpleClientEditorFieldGroup> fieldGroups = new List<SimpleClientEditorFieldGroup>();
            fieldGroups.Add(new SimpleClientEditorFieldGroup()
            {
                GroupName = "Namn",
                ToolTip = "Ange namnet på det här avtalet.",
                Collapsed = false,
                FieldList = new List<SimpleClientEditorFieldDescription>()
                {
                    // Id
                    new SimpleClientEditorFieldDescription()
                    {
                        // Marked as the identity and hidden, so the record's Id keys the item
                        // without being displayed or edited.
                        ResourceTypeName = "LanvoTo.WebTime.Bocif.CalcEngine",
                        FieldName = "Id",
                        TSValueTypeName = "PRITANEX.Shared.Items.TSIdent",
                        ValueDescription =  new IdentValueDescription()
                        {
                            IsIdentity = true,
                            Hidden = true
                        }
                    },
                    // Namn
                    new SimpleClientEditorFieldDescription()
                    {
                        ResourceTypeName = "LanvoTo.WebTime.Bocif.CalcEngine",
                        FieldName = "Name",
                        TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                        ValueDescription = new StringValueDescription()
                        {
                            Label = "Namn",
                            ToolTip = "Ange namnet på avtalet.",
                            Hidden = false,
                            Nullable=false,
                            DefaultValue = new TSString("defaultValue"),
                            MinLen=0,
                            MaxLen=4000
                        }
                    },
                    //CE config info och editor
                    ((contractConfigEditor == null)
                        ?
                            // Editor detaljer för config info
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.CalcEngine",
                                FieldName = "Settings",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSString",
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
                            }
                        :
                            // Editor detaljer för config info
                            new SimpleClientEditorFieldDescription()
                            {
                                ResourceTypeName = "LanvoTo.WebTime.Bocif.CalcEngine",
                                FieldName_ReferenceMapCollection = "References",
                                FieldName = "Settings",
                                TSValueTypeName = "PRITANEX.Shared.Items.TSItemList",
                                KeyValueList = "Settings",
                                GetChildValues =
                                    (r) =>
                                    {
                                        // Always returns a list with exactly one element, which
                                        // matches One2Many = false on the detailed child editor
                                        // registered below.
                                        List<object> childResourceList = new List<object>();

                                        // ReferenceEquals makes this a plain null test on the
                                        // Settings value, with no equality operator involved.
                                        if (!ReferenceEquals(((LanvoTo.WebTime.Bocif.CalcEngine)r).Settings, null))
                                        {
                                            // The stored Settings value is handed to the config
                                            // editor's Deserialize, and the resulting object
                                            // becomes the child item shown in the child editor.
                                            object childResource = contractConfigEditor.Deserialize(((LanvoTo.WebTime.Bocif.CalcEngine)r).Settings);
                                            childResourceList.Add(childResource);
                                        }
                                        else
                                        {
                                            // With no stored Settings, the config editor's
                                            // NewDefaultValues is called with null, so that
                                            // delegate must build its default object without an
                                            // input resource.
                                            childResourceList.Add(contractConfigEditor.NewDefaultValues(null));
                                        }

                                        return childResourceList;
                                    },
                                SetChildValue = 
                                    (r) =>
                                    {
                                        // Starting from an empty string means a null child stores
                                        // an empty Settings value. This is not the same as the
                                        // null that NewDefaultValues writes for a new record.
                                        string xml = string.Empty;
                                        if (!ReferenceEquals(r, null))
                                        {
                                            // The result of Serialize is cast to string, so
                                            // Serialize must return a string or the cast throws
                                            // InvalidCastException.
                                            object childResult = contractConfigEditor.Serialize(r);
                                            xml = (string)childResult;
                                        }
                                        return xml; 
                                    },
                                ChildEditor = contractConfigEditor,
                                ValueDescription = new ReferenceValueDescription()
                                {
                                    Hidden = true,
                                    Predicate = new PredicateCollection()
                                }

                            }),
                    // Namn på CE
                    new SimpleClientEditorFieldDescription()
                    {
                        ResourceTypeName = "LanvoTo.WebTime.Bocif.CalcEngine",
                        FieldName = "Type",
                        TSValueTypeName = "PRITANEX.Shared.Items.TSString",
                        IsReadonly = true,
                        ValueDescription = new StringValueDescription()
                        {
                            ToolTip = "Namnet på kontraktsmodellen.",
                            Label = "URI för beräkningsmodellen",
                            Nullable=false,
                            DefaultValue = new TSString("defaultValue"),
                            MinLen=0,
                            MaxLen=4000
                        }
                    }
                }
            });
            #endregion
            
            #region Add ChildEditor 
            // With no config editor this is an empty list. Otherwise it holds one reference to the
            // config editor's ComponentUri, keyed by "Settings", which is the same key as the
            // Settings field's KeyValueList.
            simpleClientEditor.DetailedChildEditors = 
                ((contractConfigEditor == null)
                    ? new List<ReferenceValueDescription>()
                    : new List<ReferenceValueDescription>()
                        {
                            new ReferenceValueDescription()
                            {
                                Uri = contractConfigEditor.ComponentUri,
                                KeyValueList = "Settings",
                                One2Many = false,
                                Predicate = new PredicateCollection()
                            }
                        });
            // No ordinary child editors are registered; the config editor is only listed among the
            // detailed child editors.
            simpleClientEditor.ChildEditors = new List<ReferenceValueDescription>();
            #endregion

            #region Fältgrupper
            simpleClientEditor.FieldGroupList = fieldGroups;
            #endregion
            
            #region Actions
            // The editor gets an empty action list, so it offers no actions beyond the services
            // configured above.
            simpleClientEditor.ActionList = new List<ActionDescription>();
            #endregion
            
            #region Skapa itemDescription för ItemService
            // Runs last, after every property has been assigned, so the description it builds
            // reflects the complete configuration.
            return simpleClientEditor.CreateItemDescription();
            #endregion
        }


        /// <summary>
        /// Runs lazily through yield, so its exceptions appear only when the sequence is
        /// enumerated. A result that is not a CalcEngine array becomes null and makes the foreach
        /// throw NullReferenceException.
        /// </summary>
        public IEnumerable<object> Iterator(object result)
        {
            LanvoTo.WebTime.Bocif.CalcEngine[] calcEngines = result as LanvoTo.WebTime.Bocif.CalcEngine[];

            foreach (LanvoTo.WebTime.Bocif.CalcEngine ce in calcEngines)
            {
                // Type.Equals is an ordinal, case-sensitive string comparison, and a record with a
                // null Type throws. Example: types "A", "B", "A" with identifier name "A" yield
                // the first and third records.
                if (ce.Type.Equals(calcEngineTypeIdentifier.Name))
                {
                    yield return ce;
                }
            }
        }

        /// <summary>
        /// Combines the type filter from Iterator with an Id match against the predicate record. A
        /// predicate that is not a CalcEngine becomes null, and reading its Id inside the loop then
        /// throws.
        /// </summary>
        public IEnumerable<object> IteratorPredicate(object resourcePredicate, object result)
        {
            LanvoTo.WebTime.Bocif.CalcEngine ceFromPredicate = resourcePredicate as LanvoTo.WebTime.Bocif.CalcEngine;
            LanvoTo.WebTime.Bocif.CalcEngine[] calcEngines = result as LanvoTo.WebTime.Bocif.CalcEngine[];

            foreach (LanvoTo.WebTime.Bocif.CalcEngine ce in calcEngines)
            {
                if (ce.Type.Equals(calcEngineTypeIdentifier.Name))
                {
                    // Compares two int? values. Two records without internal ids compare equal,
                    // since null == null is true for nullable ints. Example: a predicate id of 7
                    // yields only the record of this type whose internal id is 7.
                    if (ce.Id.ToInternalId() == ceFromPredicate.Id.ToInternalId())
                    {
                        yield return ce;
                    }
                }
            }
        }
    }
}
