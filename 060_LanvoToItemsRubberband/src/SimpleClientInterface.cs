/*
 * Bridges generic Items and service resource objects for one editor description held in `client`.
 * `ItemToResource` and `SetResourceField` turn an Item's TS-typed values into fields of a
 * reflected resource, and `ToItem` and `GetTsValue` read a resource back into an Item, following
 * each field description's dotted path. The API methods find the configured service method by
 * name, get the component that implements its interface, and invoke it through reflection. Each
 * API call first clears the thread-static reference map collection, which then carries id mappings
 * while one conversion runs. `setup` must run before `start`, and `start` before the API calls,
 * because they depend on `m_cm`, `m_master` and `namedPeriodService`.
 */
using Zalnebex.LanvoTo.Component;
using PRITANEX.Logger;
using PRITANEX.Localization;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Items;
using PRITANEX.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Xml;
using System.Runtime.Remoting;
using System.Collections;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;
using LanvoTo.Items;
using TSTimeSpan = PRITANEX.Shared.Items.TSTimeSpan;

namespace LanvoTo.Items.Rubberband
{
    public class SimpleClientInterface : MarshalByRefObject, IItemDescription, IItem
    {
        /// <summary>
        /// Holds the id mapping for the conversion now running on this thread. Each API call resets
        /// it to null. `ToItem` replaces it when a field names a reference map collection, and the
        /// collection-typed `ItemToResource` overload swaps it for a fresh one. Because the field
        /// is per thread, two remoting calls on different threads never share it.
        /// </summary>
        [ThreadStatic] private static ReferenceMapCollection referenceMapCollection = null;
        /// <summary>
        /// Saves outer collections while a nested `ItemToResource` works with its own fresh one. A
        /// `ThreadStatic` initializer runs on only one thread, so `ItemToResource` creates the
        /// stack lazily on each thread that needs it.
        /// </summary>
        [ThreadStatic] private static Stack<ReferenceMapCollection> referenceMapCollectionStack = null;
        /// <summary>
        /// Editor description that supplies the field groups, service descriptions, resource type,
        /// URI and menu data for every conversion and call.
        /// </summary>
        private SimpleClientEditor client;
        /// <summary>
        /// Set by `setup`. It stays null until then, so `RegistrateUri` and the string overload of
        /// `getLocalComponent` need `setup` to have run.
        /// </summary>
        private Zalnebex.LanvoTo.Component.IMaster m_master;
        /// <summary>
        /// Component manager set by `setup`. Every service lookup and the menu registration go
        /// through it.
        /// </summary>
        private Zalnebex.LanvoTo.Component.IComponentManager m_cm;
        protected int m_id = 0;
        static private PRITANEX.Logger.Log log = PRITANEX.Logger.LogHandler.CreateLogger("SimpleClientInterface");
        /// <summary>
        /// Resolves a `FieldInfo` from a type and a field name, and maps a full type name to its
        /// registered resource type. Every reflection step in the conversions goes through it.
        /// </summary>
        private ResourceCollection rc;

        /// <summary>
        /// Filled by the constructor with one entry, from `Int32` to `TSIdent`.
        /// </summary>
        private Dictionary<Type, Type> type2TSType;
        /// <summary>
        /// Resolved in `start`. Each API call wraps it in a `NamedDateSetStore` for its date-set
        /// helper scope.
        /// </summary>
        private WebTime.Bocif.INamedPeriodService namedPeriodService;

        /// <summary>
        /// Returns the editor's enum text cache only when an editor exists and names an enum text
        /// domain; otherwise it returns null. Enum fields that have `ValueIdentifiers` then need
        /// their own `ValueTextDomain` to pick a cache from the editor's `TextCaches`.
        /// </summary>
        private PRITANEX.Localization.LocalizedTextCache EnumTextCache
        {
            get                {                if (client != null && !String.IsNullOrEmpty(client.EnumTextDomain))                {
                    return client.EnumTextCache;                }                else                {
                    return null;                }            }        }

        /// <summary>
        /// The `master` argument is not kept here; `m_master` comes from `setup`. The constructor
        /// only stores the editor, creates the resource collection and fills the type map.
        /// </summary>
        public SimpleClientInterface(Zalnebex.LanvoTo.Component.IMaster master, SimpleClientEditor client)
        {
            this.client = client;
            rc = ResourceCollection.Create();
            type2TSType = new Dictionary<Type, Type>();
            type2TSType.Add(typeof(Int32), typeof(TSIdent));
        }

        /// <summary>
        /// Returning null gives this remoting object an infinite lease, so the instance published
        /// by `RegistrateUri` is not disconnected when a default lease would run out.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }

        public SimpleClientEditor ClientEditor
        {
            get { return client; }
        }
         // --- IComponent methods begin ---
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            // The master and component manager are stored before `RegistrateUri`, because
            // registration calls `m_master`. The `logLevel` and `logMask` arguments are not
            // stored.
            m_master = master;
            m_cm = cm;
            // Publishes this object under the editor's component URI and keeps the id that the
            // master returns for it.
            m_id = RegistrateUri(client.ComponentUri);
        }

        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, String[] parameters)
        {
            // Only the four-argument `setup` is supported; this overload throws.
            throw new NotImplementedException();
        }

        public void start()
        {
            // A menu entry is added only when the editor names a menu. The named period service is
            // resolved after this in either case.
            if (!string.IsNullOrEmpty(client.Menu))
            {
                // Stays null when the editor has no rights attributes, and is then passed on as
                // null. Otherwise each attribute is converted to its string form, keeping its
                // position.
                string[] rightsAttributes = null;
                if (client.RightsAttributes != null)
                {
                    rightsAttributes = new string[client.RightsAttributes.Length];
                    for (int i = 0; i < rightsAttributes.Length; i++)
                    {
                        rightsAttributes[i] = client.RightsAttributes[i].ToString();
                    }
                }
                // Without a text id the menu text is used as given. With one, the text id and the
                // editor's default text domain are passed in place of the literal text.
                if (string.IsNullOrEmpty(client.MenuTextId))
                {
                    AddMenu(client.Menu, client.ComponentUri, rightsAttributes);
                }
                else
                {
                    AddMenu(client.MenuTextId, client.DefaultTextDomain, client.ComponentUri, rightsAttributes);
                }
            }
            // Resolved by registered name through the generic lookup. If nothing is registered
            // under it, the lookup logs and throws `ArgumentException`, `namedPeriodService` stays
            // null, and `start` ends there.
            namedPeriodService = getLocalComponent<WebTime.Bocif.INamedPeriodService>("LanvoTo.zalnebex.se/Bocif/INamedPeriodService");
        }

        /// <summary>
        /// Returns the first component registered under the name, cast to `T`. The loop body
        /// returns on its first pass, so later components with the same name are ignored. A
        /// component that does not implement `T` makes the cast throw `InvalidCastException`.
        /// </summary>
        protected T getLocalComponent<T>(string name)
        {
            // The component manager answers null for a name nothing registered.
            foreach (IComponentControl ic in m_cm.getComponents(name) ?? new object[0])
                return (T)(object)ic;
            // Reached only when the manager listed no component. The failure is logged as fatal
            // before an `ArgumentException` with no message is thrown.
            log.Fatal("Local component {0} not found.", name);
            throw new System.ArgumentException();
        }

        public void stop(Boolean forced)
        {
            // Stopping is not supported; the `name` property below throws the same way.
            throw new NotImplementedException();
        }

        public String name
        {
            get { throw new NotImplementedException(); }
        }

        // --- IComponent methods end ---

        protected void AddMenu(string text, string uri, string[] rightsAttributes)
        {
            // Get a local reference to the Menu service instance.
            IMenuAdmin menuAdmin = m_cm.getComponent<IMenuAdmin>("LanvoTo.zalnebex.se/Menu");
            // Fetches the menu service by its registered name on each call and adds one entry with
            // literal text, the target URI and the rights attributes.
            menuAdmin.Add(new MenuEntry(text, uri, rightsAttributes));
        }

        /// <summary>
        /// Same as the overload above, except that a text id and a text domain go into the entry
        /// instead of literal text.
        /// </summary>
        protected void AddMenu(string textId, string domainTextId, string uri, string[] rightsAttributes)
        {
            // Get a local reference to the Menu service instance.
            IMenuAdmin menuAdmin = m_cm.getComponent<IMenuAdmin>("LanvoTo.zalnebex.se/Menu");
            menuAdmin.Add(new MenuEntry(textId, domainTextId, uri, rightsAttributes));
        }

        /// <summary>
        /// Returns the first component registered under the name. When none is found it logs
        /// through the master, not the static logger, and puts the message into the
        /// `ArgumentException`.
        /// </summary>
        protected object getLocalComponent(String name)
        {
            foreach (IComponentControl ic in m_cm.getComponents(name))
                return ic;
            string errorText = string.Format("Local component {0} not found.", name);
            m_master.log(new LogObject(errorText));
            throw new System.ArgumentException(errorText);
        }

        /// <summary>
        /// Looks a component up by interface type. The API methods use this to reach the object
        /// that implements a service description's `Interface`.
        /// </summary>
        protected object getLocalComponent(System.Type componentInterface)
        {
            return m_cm.getComponent(componentInterface);
        }

        /// <summary>
        /// `RemotingServices.Marshal` publishes this instance at the URI before the master records
        /// it, so the URI is already served when it is registered. The master's return value
        /// becomes the component id.
        /// </summary>
        int RegistrateUri(string uri)
        {
            RemotingServices.Marshal(this, uri);
            return m_master.registerComponent(this, System.Environment.MachineName, uri);
        }


        /// <summary>
        /// Walks a dotted field path over `resource`, taking one name from the front of
        /// `fieldNames` per call, and creates any missing intermediate objects. At the last name it
        /// converts `tsValue` according to `fieldDescription.TSValueType` and the field's CLR type.
        /// The list is changed in place, so callers build a new one for each field. Example: for
        /// the path `Unit.Id` with `Unit` null, the first call creates a `Unit` instance, stores it
        /// and recurses with `["Id"]`; the second call writes the id.
        /// </summary>
        void SetResourceField(SimpleClientEditor editor, SimpleClientEditorFieldDescription fieldDescription, List<string> fieldNames, System.Type resourceType, object resource, TSValue tsValue)
        {
            string fieldName = fieldNames[0];
            FieldInfo fieldInfo = null;
            // A declared type of `object` has no fields to look up, so the resource's runtime type
            // is used instead. This happens after recursing into an `object`-typed field that
            // holds a concrete instance.
            if (resourceType == typeof(object) && !ReferenceEquals(resource, null))
                fieldInfo = rc.GetFieldInfo(resource.GetType(), fieldName);
            else
                fieldInfo = rc.GetFieldInfo(resourceType, fieldName);
            if (fieldNames.Count > 1)
            {
                // The head is removed before recursing so that the next call sees only the rest of
                // the path. This also shortens the caller's list.
                fieldNames.RemoveAt(0);
                Object fieldValue = fieldInfo.GetValue(resource);
                if (fieldValue == null)
                {
                    Type t = fieldInfo.FieldType;
                    // A null `Item` field on `OrganizationalUnitOrRoot` is filled straight from
                    // the ident. A null ident gives a bare `object` placeholder; otherwise an
                    // `OrganizationalUnit` is built whose single `Identifier` carries the first
                    // ident value as a string, e.g. 42 becomes `"42"`. The id is already set at
                    // this point, so only a remaining path of `Id` is accepted; any other
                    // remainder throws.
                    if (resourceType == typeof(OrganizationalUnitOrRoot) && t == typeof(object))
                    {
                        TSIdent tsIdent = tsValue as TSIdent;
                        if (tsIdent.IsNull)
                        {
                            fieldValue = new object();
                        }
                        else
                        {
                            fieldValue = new OrganizationalUnit { Id = new Identifier[] { new Identifier(null, tsIdent.CurrentVal[0].ToString()) } };
                        }
                        fieldInfo.SetValue(resource, fieldValue);

                        if (fieldNames.Count == 1 && fieldNames[0].Equals("Id"))
                        {
                            return;
                        }
                        else
                        {
                            throw new NotImplementedException("Unsupported resource type.");
                        }
                    }

                    // A segment ending in `[]` over an array field makes a one-element array and
                    // continues inside that element. The element type comes from removing the last
                    // two characters of the field type's full name and looking the rest up in
                    // `rc`; for example `Ns.Foo[]` becomes `Ns.Foo`.
                    if (fieldName.EndsWith("[]") && fieldInfo.FieldType.IsArray)
                    {
                        string typename = fieldInfo.FieldType.FullName;
                        typename = typename.Substring(0, (typename.Length - 2));
                        Type elementType = rc[typename].ResourceType;
                        GenericList list = new GenericList(elementType);
                        list.Add(Activator.CreateInstance(elementType));
                        fieldValue = list.ToArray();
                        fieldInfo.SetValue(resource, fieldValue);
                        // Casting to `object[]` relies on array covariance, so the element type
                        // must be a reference type.
                        fieldValue = ((object[])fieldValue)[0];

                        SetResourceField(editor, fieldDescription, fieldNames, elementType, fieldValue, tsValue);
                        return;

                    }



                    // Create new instance.
                    if (fieldName.Equals("Item") && resourceType == typeof(SeasonalScheduleInterval))
                    {
                        // For an `Item` field of `SeasonalScheduleInterval`, a
                        // `ScheduleIntervalType` is created instead of an instance of the declared
                        // field type. The recursion still passes the declared type; when that type
                        // is `object`, the next call's lookup falls back to the runtime type.
                        fieldValue = Activator.CreateInstance(typeof(ScheduleIntervalType));
                        fieldInfo.SetValue(resource, fieldValue);

                        SetResourceField(editor, fieldDescription, fieldNames, fieldInfo.FieldType, fieldValue, tsValue);
                        return;
                    }



                    // In the general case the declared field type is created with its
                    // parameterless constructor. `Activator.CreateInstance` throws if the type has
                    // none.
                    fieldValue = Activator.CreateInstance(t);
                    fieldInfo.SetValue(resource, fieldValue);

                    SetResourceField(editor, fieldDescription, fieldNames, fieldInfo.FieldType, fieldValue, tsValue);
                    return;
                }
                // An existing array is entered through its first element only; any other elements
                // are left unchanged.
                if (fieldInfo.FieldType.IsArray)
                {
                    fieldValue = ((object[])fieldValue)[0];

                    string typename = fieldInfo.FieldType.FullName;
                    typename = typename.Substring(0, (typename.Length - 2));
                    Type elementType = rc[typename].ResourceType;
                    SetResourceField(editor, fieldDescription, fieldNames, elementType, fieldValue, tsValue);
                    return;
                }


                // An `Item` field on `OrganizationalUnitOrRoot` that already holds a value and is
                // followed by `Id` is resolved by runtime type. An `OrganizationalUnit` is
                // recursed into as that concrete type. The bare `object` placeholder has nothing
                // to set, so the method returns. Any other runtime type falls through and nothing
                // is written.
                if (resourceType == typeof(OrganizationalUnitOrRoot) && fieldInfo.FieldType == typeof(object) && fieldName.Equals("Item") && fieldNames[0].Equals("Id"))
                {
                    if (fieldValue.GetType() == typeof(OrganizationalUnit))
                    {
                        SetResourceField(editor, fieldDescription, fieldNames, typeof(OrganizationalUnit), fieldValue, tsValue);
                        return;
                    }else if (fieldValue.GetType() == typeof(Object))
                    {
                        Console.WriteLine("Case Item == empty(object)");
                        return;
                    }


                }
                else
                {
                    // Every other intermediate field is entered with its declared type.
                    SetResourceField(editor, fieldDescription, fieldNames, fieldInfo.FieldType, fieldValue, tsValue);
                    return;
                }
            }
            else
            {
                // Leaf conversion starts here. A `TSIdent` written into an `int?` field uses the
                // first value of `CurrentVal`, or null when the ident is null.
                if (fieldDescription.TSValueType == typeof(TSIdent) && fieldInfo.FieldType == typeof(int?))
                {
                    if(!tsValue.IsNull)
                    fieldInfo.SetValue(resource, (tsValue as TSIdent).CurrentVal[0]);
                    else
                    fieldInfo.SetValue(resource, null);
                }
                else if (fieldDescription.TSValueType == typeof(TSIdent) && fieldInfo.FieldType == typeof(int))
                {
                    // An `int` field cannot hold null, so a null ident is written as
                    // `int.MaxValue`.
                    if (!tsValue.IsNull)
                        fieldInfo.SetValue(resource, (tsValue as TSIdent).CurrentVal[0]);
                    else
                        fieldInfo.SetValue(resource, int.MaxValue);
                }
                else if (fieldDescription.TSValueType == typeof(TSIdent) && fieldInfo.FieldType == typeof(Identifier[]))
                {
                    // Builds a one-element `Identifier` array whose second constructor argument is
                    // the first ident value as a decimal string; the first argument is null.
                    if (!tsValue.IsNull)
                        fieldInfo.SetValue(resource, new Identifier[] { new Identifier(null, (tsValue as TSIdent).CurrentVal[0].ToString()) });
                    else
                        fieldInfo.SetValue(resource, null);
                }
                else if (fieldDescription.TSValueType == typeof(TSIdent) && fieldInfo.FieldType == typeof(Identifiers))
                {
                    // `Identifiers` wraps every value of the ident, not just the first one.
                    if (!tsValue.IsNull)
                        fieldInfo.SetValue(resource, new Identifiers((tsValue as TSIdent).CurrentVal));
                    else
                        fieldInfo.SetValue(resource, null);
                }
                else if (fieldDescription.TSValueType == typeof(TSRef))
                {
                    // Under a `TSRef` description the value may arrive as a `TSIdent` or a
                    // `TSString`. For an `int?` field, having no reference map name writes the raw
                    // id. With a map name and an active collection, `GetMapVal` translates the id;
                    // for example, map `X` and ident 7 write `GetMapVal("X", 7)`. A map name with
                    // no active collection throws `ArgumentException`.
                    if (tsValue is TSIdent && fieldInfo.FieldType == typeof(int?))
                    {
                        if (string.IsNullOrEmpty(fieldDescription.FieldName_ReferenceMap))
                        {
                            if (!tsValue.IsNull)
                                fieldInfo.SetValue(resource, (tsValue as TSIdent).CurrentVal[0]);
                            else
                                fieldInfo.SetValue(resource, null);
                        }
                        else if (referenceMapCollection != null)
                        {

                            // A null ident is passed to the map as a null key; it is not skipped.
                            int? extFk = null;
                            if (!tsValue.IsNull)
                            {
                                extFk = (tsValue as TSIdent).CurrentVal[0];
                            }

                            fieldInfo.SetValue(resource, referenceMapCollection.GetMapVal(fieldDescription.FieldName_ReferenceMap, extFk));
                        }
                        else
                        {
                            throw new ArgumentException();
                        }
                    }
                    else if (tsValue is TSIdent && fieldInfo.FieldType == typeof(int))
                    {
                        // A plain `int` field takes the first ident value and has no null case.
                        fieldInfo.SetValue(resource, (tsValue as TSIdent).CurrentVal[0]);
                    }
                    else if(tsValue is TSIdent && tsValue.IsNull)
                    {
                        fieldInfo.SetValue(resource, null);
                    }
                    else if (tsValue is TSIdent)
                    {
                        // Any other field type under `TSRef` receives a one-element `Identifier`
                        // array, built the same way as in the `Identifier[]` case above.
                        fieldInfo.SetValue(resource, new Identifier[] { new Identifier(null, (tsValue as TSIdent).CurrentVal[0].ToString()) });
                    }
                    else if (tsValue is TSString)
                    {
                        // A string reference is read through the `TSValueData<string>` base type
                        // and stored as is.
                        fieldInfo.SetValue(resource, (tsValue as TSValueData<string>).CurrentVal);
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }

                }
                else if (fieldDescription.TSValueType == typeof(TSString))
                {
                    // A null string leaves the field unchanged, whereas the ident and number
                    // branches write null.
                    if (!tsValue.IsNull)
                        fieldInfo.SetValue(resource, (tsValue as TSString).CurrentVal);
                }
                else if (fieldDescription.TSValueType == typeof(TSDate))
                {
                    // Dates that are not interval bounds are copied unchanged, and a null date
                    // leaves the field as it was.
                    DateValueDescription dateValueDescription = fieldDescription.ValueDescription as DateValueDescription;
                    if (dateValueDescription.DateType == DateType.NotAnInterval)
                    {
                        if (!tsValue.IsNull)
                        {
                            fieldInfo.SetValue(resource, (tsValue as TSDate).CurrentVal);
                        }
                    }
                    else
                    {

                        // `DateTime.MinValue` and `DateTime.MaxValue` pass through unshifted,
                        // since `AddDays` past those limits throws `ArgumentOutOfRangeException`.
                        // An inclusive start moves one day later and an exclusive end one day
                        // earlier; `GetTsValue` applies the opposite shifts. Example: an inclusive
                        // start of day D is stored as D+1 and read back as D.
                        if (!tsValue.IsNull)
                        {
                            DateTime dt = (tsValue as TSDate).CurrentVal;
                            if (dt.Equals(DateTime.MaxValue) || dt.Equals(DateTime.MinValue))
                            {
                                fieldInfo.SetValue(resource, (dt));
                            }
                            else if (dateValueDescription.DateType == DateType.IntervalStart && dateValueDescription.InclusiveDate)
                            {
                                fieldInfo.SetValue(resource, dt.AddDays(1));
                            }
                            else if (dateValueDescription.DateType == DateType.IntervalStart && !dateValueDescription.InclusiveDate)
                            {
                                fieldInfo.SetValue(resource, dt);
                            }
                            else if (dateValueDescription.DateType == DateType.IntervalEnd && dateValueDescription.InclusiveDate)
                            {
                                fieldInfo.SetValue(resource, dt);
                            }
                            else if (dateValueDescription.DateType == DateType.IntervalEnd && !dateValueDescription.InclusiveDate)
                            {

                                fieldInfo.SetValue(resource, dt.AddDays(-1));
                            }
                        }
                    }
                }
                else if (fieldDescription.TSValueType == typeof(TSTimeSpan))
                {
                    if (!tsValue.IsNull)
                    {
                        if (fieldInfo.FieldType == typeof(string))
                        {
                            // `XmlConvert.ToString` writes an ISO 8601 duration, e.g. 1 hour 30
                            // minutes becomes `PT1H30M`. `GetTsValue` parses it back with
                            // `XmlConvert.ToTimeSpan`.
                            fieldInfo.SetValue(resource, XmlConvert.ToString((tsValue as TSTimeSpan).CurrentVal));
                        }
                        else if (fieldInfo.FieldType == typeof(TimeSpan))
                        {
                            fieldInfo.SetValue(resource, (tsValue as TSTimeSpan).CurrentVal);
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }

                }
                else if (fieldDescription.TSValueType == typeof(TSDateSet))
                {
                    // A date set can be stored into four field types: `DateSet`, `PeriodSet`,
                    // `CalendarPeriod` or `object`. Any other field type throws
                    // `NotImplementedException`.
                    if (!tsValue.IsNull)
                    {
                        if (fieldInfo.FieldType == typeof(DateSet))
                        {
                            DateSet dateSet = (tsValue as TSDateSet).CurrentVal;
                            // Each named subset first settles its id through
                            // `UpdateNamedDateSetId`. When the description names a reference map,
                            // the id is then translated through the `NamedPeriodMap` of the active
                            // collection; with a map name but no collection, `ArgumentException`
                            // is thrown. The name is cleared afterwards. This changes the
                            // `DateSet` held by `tsValue` in place.
                            foreach (DateSetNamed namedDateSet in dateSet.GetDateSetNamed())
                            {
                                namedDateSet.UpdateNamedDateSetId();
                                if (!string.IsNullOrEmpty(fieldDescription.FieldName_ReferenceMap) && referenceMapCollection != null)
                                {
                                    namedDateSet.Id = referenceMapCollection.GetMapVal(ReferenceMapCollection.NamedPeriodMap, namedDateSet.Id);
                                }
                                else if (!string.IsNullOrEmpty(fieldDescription.FieldName_ReferenceMap) && referenceMapCollection == null)
                                {
                                    throw new ArgumentException();
                                }
                                namedDateSet.Name = null;

                            }
                            fieldInfo.SetValue(resource, dateSet);
                        }
                        else if (fieldInfo.FieldType == typeof(WebTime.Bocif.PeriodSet))
                        {
                            fieldInfo.SetValue(resource, DateSetToPeriodConverter.Convert((tsValue as TSDateSet).CurrentVal));
                        }
                        else if (fieldInfo.FieldType == typeof(WebTime.Bocif.CalendarPeriod))
                        {
                            fieldInfo.SetValue(resource, DateSetToPeriodConverter.ConvertPeriod<WebTime.Bocif.CalendarPeriod>((tsValue as TSDateSet).CurrentVal));
                        }
                        else if (fieldInfo.FieldType == typeof(Object))
                        {
                            // An `object` field is written only when the operands allow named or
                            // period values. The converted set must hold exactly one period: zero
                            // periods leave the field unset, and more than one throws
                            // `InvalidOperationException`.
                            DateSetOperands operands = (fieldDescription.ValueDescription as DateSetValueDescription).Operands;

                            if ((operands & DateSetOperands.Named) == DateSetOperands.Named || ((operands & DateSetOperands.Period) == DateSetOperands.Period))
                            {
                                WebTime.Bocif.PeriodSet periodSet = DateSetToPeriodConverter.Convert((tsValue as TSDateSet).CurrentVal);

                                if (periodSet.Periods.Length > 0)
                                {
                                    if (periodSet.Periods.Length == 1)
                                    {
                                        fieldInfo.SetValue(resource, periodSet.Periods[0]);
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException();
                                    }
                                }
                            }
                        }

                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
                else if (fieldDescription.TSValueType == typeof(TSFileData))
                {
                    // File data is stored as the byte array inside the value.
                    fieldInfo.SetValue(resource, (tsValue as TSFileData).CurrentVal.Array);
                }
                else if (fieldDescription.TSValueType == typeof(TSInt32))
                {
                    // Numeric values are written boxed as their own type, and a null value writes
                    // null.
                    if (!tsValue.IsNull)
                        fieldInfo.SetValue(resource, (tsValue as TSInt32).CurrentVal);
                    else
                        fieldInfo.SetValue(resource, null);
                }
                else if (fieldDescription.TSValueType == typeof(TSInt64))
                {
                    if (!tsValue.IsNull)
                        fieldInfo.SetValue(resource, (tsValue as TSInt64).CurrentVal);
                    else
                        fieldInfo.SetValue(resource, null);
                }
                else if (fieldDescription.TSValueType == typeof(TSDecimal))
                {
                    if (!tsValue.IsNull)
                        fieldInfo.SetValue(resource, (tsValue as TSDecimal).CurrentVal);
                    else
                        fieldInfo.SetValue(resource, null);
                }
                else if (fieldDescription.TSValueType == typeof(TSBool))
                {
                    // `TSBool` writes 1 or 0 into an `int` field and the value itself into a
                    // `bool` field; any other field type is left unchanged.
                    if (!tsValue.IsNull)
                    {
                        if (fieldInfo.FieldType == typeof(int))
                        {
                            bool val = (tsValue as TSBool).CurrentVal;
                            fieldInfo.SetValue(resource, val ? 1 : 0);
                        }
                        else if (fieldInfo.FieldType == typeof(bool))
                        {
                            fieldInfo.SetValue(resource, (tsValue as TSBool).CurrentVal);
                        }
                    }
                    else
                    {
                        fieldInfo.SetValue(resource, null);
                    }
                }
                else if (fieldDescription.TSValueType == typeof(TSEnum))
                {
                    if (!tsValue.IsNull)
                    {
                        // For an `int` field the value text is matched against `Values` with
                        // `string.Equals`, and its position becomes the stored number. Example:
                        // with `Values` `["Low","High"]`, `"High"` stores 1. A text not in the
                        // list leaves the field unchanged.
                        if (fieldInfo.FieldType == typeof(int))
                        {
                            EnumValueDescription enumValueDescription = fieldDescription.ValueDescription as EnumValueDescription;
                            if (enumValueDescription != null)
                            {
                                string val = (tsValue as TSEnum).CurrentVal;
                                int index = enumValueDescription.Values.FindIndex(delegate(string s) { return s.Equals(val); });
                                if (index >= 0)
                                {
                                    fieldInfo.SetValue(resource, index);
                                }

                            }
                            else
                            {
                                throw new NotImplementedException();
                            }
                        }
                        else if (fieldInfo.FieldType.IsEnum 
                                    && fieldDescription.ValueDescription is EnumValueDescription 
                                    && (fieldDescription.ValueDescription as EnumValueDescription).ValueIdentifiers != null)
                        {
                            // A `ValueTextDomain` on the value description overrides the editor's
                            // enum cache. A dictionary from localized text to enum identifier is
                            // built, the value's text is looked up in it, and the last
                            // dot-separated part of the identifier is parsed as the enum member;
                            // e.g. an identifier ending in `.High` parses as `High`. A text that
                            // is not in the dictionary makes the indexer throw
                            // `KeyNotFoundException`.
                            LocalizedTextCache cache = EnumTextCache;
                            if (!String.IsNullOrEmpty((fieldDescription.ValueDescription as EnumValueDescription).ValueTextDomain))
                            {
                                cache = editor.TextCaches[(fieldDescription.ValueDescription as EnumValueDescription).ValueTextDomain];
                            }
                            Dictionary<string, string> identifierByText = (LocalizedEnum.GetIdentifiers(fieldInfo.FieldType).IndexDistinct(id => (cache.GetText(id)), id => id));
                            string[] identifierParts = identifierByText[(tsValue as TSValueData<string>).CurrentVal].Split('.');
                            fieldInfo.SetValue(resource, Enum.Parse(fieldInfo.FieldType, identifierParts[identifierParts.Length - 1]));
                        }
                        else if (fieldInfo.FieldType.IsEnum)
                        {
                            // Enums without value identifiers are parsed from the text by
                            // `LocalizedEnum.Parse`.
                            fieldInfo.SetValue(resource, LocalizedEnum.Parse(fieldInfo.FieldType, (tsValue as TSValueData<string>).CurrentVal));
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
                else if (fieldDescription.TSValueType == typeof(TSItemList))
                {
                    // Child items are converted with the field's child editor when one is set, and
                    // with the current editor otherwise.
                    SimpleClientEditor clientEditor = fieldDescription.ChildEditor != null ? fieldDescription.ChildEditor : editor;
                    if (clientEditor != null)
                    {
                        if (fieldInfo.FieldType.IsArray)
                        {
                            // For an array field, a `List<T>` of the element type is built through
                            // reflection. It first gets the elements already in the field, then
                            // one converted resource per child item, each passed through
                            // `SetChildValue` when that is set. The result is stored back as an
                            // array, so existing elements are kept: `[a]` plus two items becomes
                            // `[a, x, y]`.
                            object listObject = fieldInfo.GetValue(resource);
                            string sfullName = fieldInfo.FieldType.FullName;
                            sfullName = sfullName.Substring(0, (sfullName.Length - 2));  //Remove [] characters
                            Type elementType = rc[sfullName].ResourceType;
                            // Yields `List<elementType>`, so `Add` and `ToArray` can be found by
                            // reflection with the exact element type.
                            Type listType = CreateGenericType("System.Collections.Generic.List", elementType);
                            MethodInfo addMethodInfo = listType.GetMethod("Add", new Type[] { elementType });
                            object list = Activator.CreateInstance(listType);
                            if (!ReferenceEquals(listObject, null))
                            {
                                foreach (object element in (object[])listObject)
                                {
                                    addMethodInfo.Invoke(list, new object[] { element });
                                }
                            }
                            foreach (Item item in ((TSItemList)tsValue).CurrentValueList)
                            {

                                object elementObject = ItemToResource(clientEditor, clientEditor.ResourceType, item);
                                if (fieldDescription.SetChildValue != null)
                                    elementObject = fieldDescription.SetChildValue(elementObject);
                                addMethodInfo.Invoke(list, new object[] { elementObject });


                            }
                            MethodInfo toArrayMethodInfo = listType.GetMethod("ToArray");
                            fieldInfo.SetValue(resource, toArrayMethodInfo.Invoke(list, null));
                        }
                        else
                        {
                            // A non-array field takes one child: an empty list stores null, one
                            // item stores its converted resource, more than one throws
                            // `ArgumentException`, and a null list stores null.
                            object childResource = null;

                            if (!tsValue.IsNull)
                            {
                                TSItemList itemList = tsValue as TSItemList;
                                switch (itemList.CurrentValueList.Length)
                                {
                                    case 0:
                                        childResource = null;
                                        break;
                                    case 1:
                                        Item item = itemList.CurrentValueList[0];
                                        childResource = ItemToResource(clientEditor, clientEditor.ResourceType, item);
                                        if (fieldDescription.SetChildValue != null)
                                            childResource = fieldDescription.SetChildValue(childResource);
                                        break;
                                    default:
                                        throw new ArgumentException();
                                }

                            }

                            fieldInfo.SetValue(resource, childResource);
                        }
                    }
                }
                else
                {
                    // Any `TSValueType` not handled above throws, with the type named in the
                    // message.
                    throw new System.NotImplementedException(string.Format("Type {0} not supported.", fieldDescription.TSValueType.ToString()));

                }


                // Only the last segment of `FieldName_IsSpecified` is used, and it is looked up on
                // the leaf's resource type, so the flag must sit on the same object as the value.
                // Example: `Inner.AmountSpecified` sets `AmountSpecified` here. It is set true for
                // a non-null value and false otherwise.
                if (!string.IsNullOrEmpty(fieldDescription.FieldName_IsSpecified))
                {
                    List<string> fields = new List<string>(fieldDescription.FieldName_IsSpecified.Split('.'));
                    string fieldNameIsSpecified = fields[fields.Count - 1];
                    FieldInfo fieldInfoIsSpecified = rc.GetFieldInfo(resourceType, fieldNameIsSpecified);
                    if (!tsValue.IsNull)
                    {
                        fieldInfoIsSpecified.SetValue(resource, true);
                    }
                    else
                    {
                        fieldInfoIsSpecified.SetValue(resource, false);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a generic type from its open name and arguments, e.g.
        /// `("System.Collections.Generic.List", typeof(Foo))` resolves
        /// `System.Collections.Generic.List`1` and closes it as `List&lt;Foo&gt;`. `Type.GetType`
        /// without an assembly name searches only the calling assembly and mscorlib, where
        /// `List&lt;T&gt;` lives.
        /// </summary>
        static Type CreateGenericType(string name, params Type[] types)
        {
            string qualifiedName = name + '`' + types.Length;
            Type t = Type.GetType(qualifiedName);
            Type[] typeArguments = types;
            Type genericType = t.MakeGenericType(typeArguments);
            return genericType;
        }

        /// <summary>
        /// When the get description declares argument fields, an instance of the `FieldPath`
        /// resource type is created and only those fields are filled from the predicate, using the
        /// main editor. A null predicate then yields an empty instance. Otherwise the whole
        /// predicate is converted into `resourceType` using every field group.
        /// </summary>
        object PredicateItemToArguments(Type resourceType, ServiceDescriptionGet serviceDescriptionGet, PredicateItem predicate)
        {
            if (!ReferenceEquals(serviceDescriptionGet.ArgumentFieldDescriptions, null))
            {
                object ho = Activator.CreateInstance(serviceDescriptionGet.FieldPath.ResourceType);
                if (!ReferenceEquals(predicate, null))
                    ItemToResource(client, serviceDescriptionGet.FieldPath.ResourceType, predicate, new List<SimpleClientEditorFieldDescription>(serviceDescriptionGet.ArgumentFieldDescriptions), ho);
                return ho;
            }
            else
                return ItemToResource(resourceType, predicate);
        }

        /// <summary>
        /// Uses the main editor description that this interface was built with.
        /// </summary>
        object ItemToResource(Type resourceType, Item item)
        {
            return ItemToResource(client, resourceType, item);
        }

        /// <summary>
        /// Needs a parameterless constructor on `resourceType`. A null item yields that default
        /// instance; otherwise each field group fills the same instance in turn.
        /// </summary>
        object ItemToResource(SimpleClientEditor simpleClientEditor, Type resourceType, Item item)
        {
            object resource = Activator.CreateInstance(resourceType);
            if (!ReferenceEquals(item, null))
            {
                foreach (SimpleClientEditorFieldGroup fieldgroup in simpleClientEditor.FieldGroupList)
                {
                    ItemToResource(simpleClientEditor, resourceType, item, fieldgroup.FieldList, resource);
                }
            }
            return resource;
        }


        /// <summary>
        /// Fills `resource` from the item's values, one field description at a time. Descriptions
        /// whose `Key` is missing from the item, or whose value is null, are skipped, so those
        /// fields keep their defaults. A description that names a reference map collection starts a
        /// fresh collection for this level, and the collection is handed back at the end.
        /// </summary>
        void ItemToResource(SimpleClientEditor simpleClientEditor, Type resourceType, Item item, List<SimpleClientEditorFieldDescription> fieldDescriptionList, object resource)
        {
            if (ReferenceEquals(referenceMapCollectionStack, null))
                referenceMapCollectionStack = new Stack<ReferenceMapCollection>();
            bool refMapCollectionPushed = false; ;
            foreach (var fieldDescription in fieldDescriptionList)
            {
                if (!string.IsNullOrEmpty(fieldDescription.FieldName_ReferenceMapCollection))
                {
                    // The outer collection is pushed and a fresh one becomes current. It is also
                    // stored into the resource field named by the description, so fields that
                    // follow and nested child conversions record their mappings into the object
                    // being sent.
                    referenceMapCollectionStack.Push(referenceMapCollection);
                    referenceMapCollection = new ReferenceMapCollection();
                    refMapCollectionPushed = true;
                    FieldInfo fi = rc.GetFieldInfo(resourceType, fieldDescription.FieldName_ReferenceMapCollection);
                    if (fi.FieldType == typeof(ContractReferenceCollection))
                    {
                        // The collection is stored through a cast to the field's declared type. A
                        // field of any other type is left unset, but the new collection stays
                        // current.
                        fi.SetValue(resource, (ContractReferenceCollection)referenceMapCollection);
                    }
                    else if (fi.FieldType == typeof(CalcEngineReferenceCollection))
                    {
                        fi.SetValue(resource, (CalcEngineReferenceCollection)referenceMapCollection);
                    }
                }

                // Builds a new list for each field because `SetResourceField` consumes it; for
                // example, `Address.Street` becomes `["Address","Street"]`.
                List<string> fieldNames = new List<string>(fieldDescription.FieldName.Split('.'));
                if (item.ValueList.ContainsKey(fieldDescription.Key))
                {
                    TSValue tsValue = item.ValueList[(fieldDescription.Key)];

                    if (!tsValue.IsNull)
                    {
                        SetResourceField(simpleClientEditor, fieldDescription, fieldNames, resourceType, resource, tsValue);
                    }
                }
            }
            if (refMapCollectionPushed)
            {
                if (referenceMapCollection != null)
                {
                    // When this level pushed a collection, `Transfer` is called on it before the
                    // outer collection is restored from the stack.
                    referenceMapCollection.Transfer();
                    referenceMapCollection = referenceMapCollectionStack.Pop();
                }
            }
        }


        /// <summary>
        /// Follows the `FieldName_IsSpecified` path from `resource` and reads its last field as a
        /// `bool`. A null value at any step returns false. An array segment ending in `[]`
        /// continues with its first element and that element's runtime type. Example:
        /// `Details.AmountSpecified` with `Details` null returns false; otherwise it returns the
        /// flag's value. The `fields` list is consumed.
        /// </summary>
        bool IsSpecified(SimpleClientEditor editorDescription, Item item, SimpleClientEditorFieldDescription fieldDescription, System.Type resourceType, List<string> fields, object resource, object parentResource)
        {
            string fieldName = fields[0];
            FieldInfo fieldInfo = rc.GetFieldInfo(resourceType, fieldName);
            Type currResourceType = fieldInfo.FieldType;
            object fieldValue = fieldInfo.GetValue(resource);
            if (fieldName.EndsWith("[]"))
            {
                if (!fieldInfo.FieldType.IsArray)
                {
                    throw new NotImplementedException();
                }
                //not correct, will remove [] just once so only the case of last element is of type [][] is possible
                fieldValue = ((object[])fieldValue)[0];
                currResourceType = fieldValue.GetType();
            }

            if (fields.Count > 1 && fieldValue != null)
            {
                fields.RemoveAt(0);

                return IsSpecified(editorDescription, item, fieldDescription, currResourceType, fields, fieldValue, parentResource);
            }

            if (fieldValue == null)
            {
                return false;
            }
            else
            {
                return (bool)fieldValue;
            }
        }



        object FieldValue()
        {
            return null;
        }


        /// <summary>
        /// The reverse of `SetResourceField`: it walks the dotted path reading values, then builds
        /// a `TSValue` of the description's type from the last value. A value that is null or not
        /// specified gives a null value of that type. A null intermediate ends the walk early, and
        /// the leaf rules then run against that intermediate field with a null value. It may also
        /// set `item.Name`.
        /// </summary>
        TSValue GetTsValue(SimpleClientEditor editorDescription, Item item, SimpleClientEditorFieldDescription fieldDescription, System.Type resourceType, List<string> fields, object resource, object parentResource, bool isSpecified)
        {
            string fieldName = fields[0];

            object fieldValue=null;

            FieldInfo fieldInfo = null;
            // As in `SetResourceField`, an `object`-typed step is looked up on the resource's
            // runtime type.
            if (resourceType == typeof(object) && !ReferenceEquals(resource, null))
                fieldInfo = rc.GetFieldInfo(resource.GetType(), fieldName);
            else
                fieldInfo = rc.GetFieldInfo(resourceType, fieldName);
            Type currResourceType = fieldInfo.FieldType;
            // The resource can be null when an earlier step was null, and `fieldValue` then stays
            // null.
            if (!ReferenceEquals(resource, null))
                fieldValue = fieldInfo.GetValue(resource);
            if (fieldName.EndsWith("[]"))
            {
                if (!fieldInfo.FieldType.IsArray)
                {
                    throw new NotImplementedException();
                }
                //not correct, will remove [] just once so only the case of last element is of type [][] is possible
                fieldValue = ((object[])fieldValue)[0];
                currResourceType = fieldValue.GetType();
            }

            if (fields.Count > 1 && fieldValue != null)
            {
                // Mirrors `SetResourceField`: an `Item` on `OrganizationalUnitOrRoot` that holds
                // an `OrganizationalUnit` is walked as that concrete type.
                if (fieldName.Equals("Item") && resourceType == typeof(OrganizationalUnitOrRoot) && currResourceType == typeof(object) && fieldValue.GetType() == typeof(OrganizationalUnit))
                {
                    currResourceType = typeof(OrganizationalUnit);
                }

                fields.RemoveAt(0);
                return GetTsValue(editorDescription, item, fieldDescription, currResourceType, fields, fieldValue, parentResource, isSpecified);
            }

            TSValue tsValue = null;

            // When the software object at one of these four name paths is null, an empty string
            // value is returned directly. This skips the leaf rules that would otherwise be
            // applied to the software field itself.
            if (fieldValue == null && currResourceType == typeof(TimeRSoftware))
            {
                if(fieldDescription.FieldName.Equals("PrimaryOperatingSystem.Name") ||
                    fieldDescription.FieldName.Equals("SecondaryOperatingSystem.Name") ||
                    fieldDescription.FieldName.Equals("PrimaryApplication.Name") ||
                    fieldDescription.FieldName.Equals("SecondaryApplication.Name"))
                {
                    tsValue = new TSString();
                    return tsValue;
                }
            }

            if (fieldDescription.TSValueType == typeof(TSIdent) && fieldInfo.FieldType == typeof(int?))
            {

                // An unset `int?`, or one not marked specified, yields `TSIdent.Null()`.
                int? val = fieldValue as int?;
                if (val != null && isSpecified == true)
                    tsValue = new TSIdent((int)val);
                else
                    tsValue = TSIdent.Null();
            }
            else if (fieldDescription.TSValueType == typeof(TSIdent) && fieldInfo.FieldType == typeof(int))
            {

                if (isSpecified == true)
                    tsValue = new TSIdent((int)fieldValue);
                else
                    tsValue = TSIdent.Null();

            }
            else if (fieldDescription.TSValueType == typeof(TSIdent) && fieldInfo.FieldType == typeof(Identifier[]))
            {

                // The identifier array is turned into an internal id by `ToInternalId`. A null
                // array or a null id yields `new TSIdent()`, not `TSIdent.Null()`.
                Identifier[] ids = (Identifier[])fieldValue;
                int? val = (object.ReferenceEquals(ids, null)) ? (int?)null : LanvoTo.Transformations.IdentifierTransformations.ToInternalId(ids);
                if (val != null && isSpecified == true)
                    tsValue = new TSIdent((int)val);
                else
                    tsValue = new TSIdent();
            }
            else if (fieldDescription.TSValueType == typeof(TSIdent) && fieldInfo.FieldType == typeof(Identifiers))
            {

                // Every id in the `Identifiers` value is carried over.
                if (isSpecified == true && !object.ReferenceEquals(fieldValue, null))
                    tsValue = new TSIdent(((Identifiers)fieldValue).Ids);
                else
                    tsValue = new TSIdent();
            }
            else if (fieldDescription.TSValueType == typeof(TSString))
            {
                if (isSpecified == true && !ReferenceEquals(fieldValue, null))
                    tsValue = new TSString((string)fieldValue);
                else
                    tsValue = new TSString();

                // The first string field whose `FieldName` equals the editor's
                // `DescriptionName.Key` becomes the item's name, and that same `TSString` instance
                // is shared. The name is set only while it is still null.
                if (ReferenceEquals(item.Name, null) && !string.IsNullOrEmpty(editorDescription.DescriptionName.Key) && fieldDescription.FieldName.Equals(editorDescription.DescriptionName.Key))
                {
                    item.Name = tsValue;
                }


            }


            else if (fieldDescription.TSValueType == typeof(TSInt32))
            {
                // Unboxing needs the exact boxed type, so for example a `long` field under
                // `TSInt32` throws `InvalidCastException`. The same holds for the `long` and
                // `decimal` branches.
                if (!ReferenceEquals(fieldValue, null) && isSpecified == true)
                    tsValue = new TSInt32((int)fieldValue);
                else
                    tsValue = new TSInt32();
            }
            else if (fieldDescription.TSValueType == typeof(TSInt64))
            {
                if (!ReferenceEquals(fieldValue, null) && isSpecified == true)
                    tsValue = new TSInt64((long)fieldValue);
                else
                    tsValue = new TSInt64();
            }
            else if (fieldDescription.TSValueType == typeof(TSDecimal))
            {
                if (!ReferenceEquals(fieldValue, null) && isSpecified == true)
                    tsValue = new TSDecimal((decimal)fieldValue);
                else
                    tsValue = new TSDecimal();
            }
            else if (fieldDescription.TSValueType == typeof(TSEnum))
            {
                if (!ReferenceEquals(fieldValue, null) && isSpecified == true)
                {
                    if (fieldInfo.FieldType == typeof(int))
                    {
                        EnumValueDescription enumValueDescription = fieldDescription.ValueDescription as EnumValueDescription;
                        if (enumValueDescription != null)
                        {
                            // The stored number indexes `Values` directly; 1 with `["Low","High"]`
                            // gives `"High"`. An index outside the list throws
                            // `ArgumentOutOfRangeException`.
                            string val = enumValueDescription.Values[(int)fieldValue];
                            tsValue = new TSEnum(val);
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }

                    }
                    else if (fieldInfo.FieldType.IsEnum 
                                && fieldDescription.ValueDescription is EnumValueDescription 
                                && (fieldDescription.ValueDescription as EnumValueDescription).ValueIdentifiers != null)
                    {
                        // Uses the same cache choice as `SetResourceField` and looks up the
                        // localized text for the enum value's identifier, so a write followed by a
                        // read returns the same text.
                        LocalizedTextCache cache = EnumTextCache;
                        if (!String.IsNullOrEmpty((fieldDescription.ValueDescription as EnumValueDescription).ValueTextDomain))
                        {
                            cache = editorDescription.TextCaches[(fieldDescription.ValueDescription as EnumValueDescription).ValueTextDomain];
                        }
                        string valText = cache.GetText(LocalizedEnum.GetIdentifier(fieldInfo.FieldType, fieldValue));
                        tsValue = new TSEnum(valText);
                    }
                    else if (fieldInfo.FieldType.IsEnum)
                    {
                        tsValue = new TSEnum(LocalizedEnum.GetName(fieldValue));
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                }
                else
                {
                    tsValue = new TSEnum();
                }
            }
            else if (fieldDescription.TSValueType == typeof(TSBool))
            {
                if (!ReferenceEquals(fieldValue, null) && isSpecified == true)
                {
                    if (fieldInfo.FieldType == typeof(int))
                    {
                        tsValue = new TSBool((int)fieldValue == 0 ? false : true);
                    }
                    else if (fieldInfo.FieldType == typeof(bool))
                    {
                        tsValue = new TSBool((bool)fieldValue);
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                }
                else
                {
                    tsValue = new TSBool();
                }
            }
            else if (fieldDescription.TSValueType == typeof(TSDate))
            {
                // Reverses the date shifts in `SetResourceField`: an inclusive start moves one day
                // earlier and an exclusive end one day later. Example: an exclusive end of D was
                // stored as D-1 and reads back as D. MinValue and MaxValue stay unchanged.
                DateValueDescription dateValueDescription = fieldDescription.ValueDescription as DateValueDescription;
                if (dateValueDescription.DateType == DateType.NotAnInterval)
                {
                    if (!ReferenceEquals(fieldValue, null) && isSpecified == true)
                        tsValue = new TSDate((System.DateTime)fieldValue);
                    else
                        tsValue = new TSDate();
                }
                else
                {
                    if (!ReferenceEquals(fieldValue, null) && isSpecified == true)
                    {
                         
                        DateTime dt = (DateTime)fieldValue;
                        if (dt.Equals(DateTime.MinValue) || dt.Equals(DateTime.MaxValue))
                        {
                            tsValue = new TSDate((dt));
                        }
                        else if (dateValueDescription.DateType == DateType.IntervalStart && dateValueDescription.InclusiveDate)
                        {
                            tsValue = new TSDate(dt.AddDays(-1));
                        }
                        else if (dateValueDescription.DateType == DateType.IntervalStart && !dateValueDescription.InclusiveDate)
                        {
                            tsValue = new TSDate(dt);
                        }
                        else if (dateValueDescription.DateType == DateType.IntervalEnd && dateValueDescription.InclusiveDate)
                        {
                            tsValue = new TSDate(dt);
                        }
                        else if (dateValueDescription.DateType == DateType.IntervalEnd && !dateValueDescription.InclusiveDate)
                        {

                            tsValue = new TSDate(dt.AddDays(1));
                        }
                    }
                    else
                    {
                        tsValue = new TSDate();
                    }
                }
            }
            else if (fieldDescription.TSValueType == typeof(TSTimeSpan))
            {
                if (!ReferenceEquals(fieldValue, null) && isSpecified == true)
                {
                    // A string field is parsed as an ISO 8601 duration, e.g. `PT1H30M` becomes
                    // 1:30:00.
                    if (fieldInfo.FieldType == typeof(TimeSpan))
                        tsValue = new TSTimeSpan((TimeSpan)fieldValue);
                    else if (fieldInfo.FieldType == typeof(string))
                        tsValue = new TSTimeSpan(XmlConvert.ToTimeSpan((string)fieldValue));
                    else
                        throw new NotImplementedException();
                }
                else
                    tsValue = new TSTimeSpan();
            }
            else if (fieldDescription.TSValueType == typeof(TSDateSet))
            {
                if (!ReferenceEquals(fieldValue, null) && isSpecified == true)
                {
                    if (fieldInfo.FieldType == typeof(PeriodSet))
                    {
                        tsValue = new TSDateSet(PeriodToDateSetConverter.Convert((PeriodSet)fieldValue));
                    }
                    else if (fieldInfo.FieldType == typeof(DateSet))
                    {
                        // Named subsets get their ids mapped back through `GetMapFk` when a
                        // reference map is named. A map name with no active collection throws
                        // `ArgumentException`. Names are then refilled by
                        // `UpdateNamedDateSetName`. This changes the resource's `DateSet` in
                        // place, and the same instance is wrapped.
                        DateSet dateSet = (DateSet)fieldValue;
                        foreach (DateSet d in dateSet.GetDateSetNamed())
                        {
                            DateSetNamed dsn = d as DateSetNamed;
                            if (!string.IsNullOrEmpty(fieldDescription.FieldName_ReferenceMap) && referenceMapCollection != null)
                            {
                                if (dsn != null)
                                {
                                    dsn.Id = referenceMapCollection.GetMapFk(ReferenceMapCollection.NamedPeriodMap, dsn.Id);
                                }
                            }
                            else if (!string.IsNullOrEmpty(fieldDescription.FieldName_ReferenceMap) && referenceMapCollection == null)
                            {
                                throw new ArgumentException();
                            }
                            d.UpdateNamedDateSetName();
                        }
                        tsValue = new TSDateSet(dateSet);
                    }

                    else if (fieldValue is WebTime.Bocif.CalendarPeriod || fieldValue is WebTime.Bocif.NamedPeriod)
                    {
                        // A single calendar or named period is wrapped in a one-element
                        // `PeriodSet` before conversion. This matches the `object`-field case in
                        // `SetResourceField`, which stores exactly one period.
                        tsValue = new TSDateSet(PeriodToDateSetConverter.Convert(new PeriodSet(new object[] { fieldValue }, null, null, null)));
                    }

                    else
                    {
                        throw new NotImplementedException();
                    }

                }
                else
                {
                    tsValue = new TSDateSet();
                }
            }
            else if (fieldDescription.TSValueType == typeof(TSFileData))
            {
                // The file name is left empty; only the bytes are carried over.
                if (isSpecified == true && !ReferenceEquals(fieldValue, null))
                    tsValue = new TSFileData("", new ByteArray((byte[])fieldValue));
                else
                    tsValue = new TSFileData();
            }
            else if (fieldDescription.TSValueType == typeof(TSRef))
            {
                // `TSRef` reads depend on the field type. Identifier arrays become an internal id,
                // and `int` values are used directly. For `int?` with a reference map name, a
                // value found in the active collection is mapped back through `GetMapFk`;
                // otherwise the raw value is used. A map name with no active collection throws
                // `NotImplementedException`. String fields give a `TSString`, matching the string
                // case in `SetResourceField`.
                if (fieldInfo.FieldType == typeof(Identifier[]))
                {
                    if (ReferenceEquals(fieldValue, null) || isSpecified != true)
                    {
                        tsValue = new TSRef();
                    }
                    else
                    {
                        Identifier[] ids = (Identifier[])fieldValue;
                        int? val = IdentifierTransformations.ToInternalId(ids);
                        if (val != null)
                        {
                            tsValue = new TSRef((int)val);
                        }
                        else
                        {
                            tsValue = new TSRef();
                        }
                    }
                }
                else if (fieldInfo.FieldType == typeof(int))
                {
                    if (isSpecified == true && !ReferenceEquals(fieldValue, null))
                        tsValue = new TSRef((int)fieldValue);
                    else
                        tsValue = new TSRef();
                }
                else if (fieldInfo.FieldType == typeof(int?))
                {
                    if (isSpecified == true && !ReferenceEquals(fieldValue, null))
                    {

                        if (string.IsNullOrEmpty(fieldDescription.FieldName_ReferenceMap))
                        {
                            int? val = fieldValue as int?;
                            if (val != null)
                            {
                                tsValue = new TSRef((int)val);
                            }
                            else
                                tsValue = new TSRef();
                        }
                        else if (referenceMapCollection != null)
                        {
                            int? val = fieldValue as int?;
                            if (referenceMapCollection.ContainsValue(fieldDescription.FieldName_ReferenceMap, val))
                            {
                                int? mappedId = referenceMapCollection.GetMapFk(fieldDescription.FieldName_ReferenceMap, val);
                                if (mappedId != null)
                                {
                                    tsValue = new TSRef((int)mappedId);
                                }
                                else
                                    tsValue = new TSRef();
                            }
                            else if (val != null)
                            {
                                tsValue = new TSRef((int)val);
                            }
                            else
                                tsValue = new TSRef();
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                    else
                        tsValue = new TSRef();
                }
                else if (fieldInfo.FieldType == typeof(string))
                {
                    if (isSpecified == true && !ReferenceEquals(fieldValue, null))
                        tsValue = new TSString((string)fieldValue);
                    else
                        tsValue = new TSString();
                }
                else if (ReferenceEquals(fieldValue, null))
                {
                    tsValue = new TSRef();
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
            else if (fieldDescription.TSValueType == typeof(TSItemList))
            {
                // Child lists need a `GetChildValues` delegate. Each child object is converted by
                // `ToItem` with the child editor, or the current editor if none is set, and the
                // current resource is passed as its parent.
                if (fieldDescription.GetChildValues != null)
                {
                    List<Item> itemList = new List<Item>();
                    foreach (object val in fieldDescription.GetChildValues(resource))
                    {
                        itemList.Add(ToItem(null, fieldDescription.ChildEditor ?? editorDescription, resource, val));
                    }
                    tsValue = new TSItemList(itemList);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
            else
            {
                throw new System.NotImplementedException(string.Format("Type {0} not supported.", fieldDescription.TSValueType.ToString()));
            }

            return tsValue;
        }

        /// <summary>
        /// Builds an Item from a resource, one field description at a time, and stores each value
        /// under the description's `Key`. The Item's name and hidden flag come from the editor's
        /// delegates when they are set. `isSpecified` is true unless the description points at a
        /// flag, in which case `IsSpecified` reads it.
        /// </summary>
        public Item ToItem(ServiceDescriptionGet descriptionGet, SimpleClientEditor editorDescription, object parentResource, object resource)
        {
            System.Type resourceType = editorDescription.ResourceType;
            Item item = new Item();
            if (editorDescription.ItemName != null)
                item = new Item(editorDescription.ItemName.Invoke(resource));
            if (editorDescription.ItemIsHidden != null)
                item.IsHidden = editorDescription.ItemIsHidden.Invoke(resource);

            foreach (SimpleClientEditorFieldGroup fieldgroup in editorDescription.FieldGroupList)
            {
                foreach (SimpleClientEditorFieldDescription fieldDescription in fieldgroup.FieldList)
                {

                    resourceType = fieldDescription.ResourceType;
                    string fromatFormattedFieldName = fieldDescription.FieldName;
                    if (descriptionGet != null && descriptionGet.FieldPath != null)
                    {
                        // With a `FieldPath`, every field is read below that path on the path's
                        // resource type; for example, path `Result` and field `Name` give
                        // `Result.Name`. `RemoveEmptyEntries` drops the empty segment an empty
                        // path would leave.
                        fromatFormattedFieldName = descriptionGet.FieldPath.FieldPath + "." + fieldDescription.FieldName;
                        resourceType = descriptionGet.FieldPath.ResourceType;
                    }
                    List<string> fieldNames = new List<string>(fromatFormattedFieldName.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries));
                    bool isSpecified = true;
                    if (!string.IsNullOrEmpty(fieldDescription.FieldName_IsSpecified))
                    {
                        List<string> fields = new List<string>(fieldDescription.FieldName_IsSpecified.Split('.'));
                        isSpecified = IsSpecified(editorDescription, item, fieldDescription, resourceType, fields, resource, parentResource);
                    }

                    if (!string.IsNullOrEmpty(fieldDescription.FieldName_ReferenceMapCollection))
                    {
                        FieldInfo fi = rc.GetFieldInfo(resourceType, fieldDescription.FieldName_ReferenceMapCollection);
                        // Replaces the thread-static collection with one built from the resource's
                        // field. Unlike `ItemToResource`, it is not pushed and restored, so it
                        // stays current for later fields and for child items.
                        referenceMapCollection = ReferenceMapCollection.Create(fi.GetValue(resource));
                    }

                    TSValue tsValue = GetTsValue(editorDescription, item, fieldDescription, resourceType, fieldNames, resource, parentResource, isSpecified);
                    // The read-only flag is copied from the description onto every value,
                    // including null ones.
                    tsValue.IsReadOnly = fieldDescription.IsReadonly;



                    // When two descriptions share a `Key`, the first value is kept. The later one
                    // is still computed, so it can still set `item.Name`.
                    if (!item.ValueList.ContainsKey(fieldDescription.Key))
                    {
                        item.ValueList.Add(fieldDescription.Key, tsValue);
                    }

                }
            }

            return item;
        }

        /// <summary>
        /// With one get description, it is returned whatever the predicate holds. Otherwise the
        /// first description matches when it has no arguments and the predicate is null or empty,
        /// or when its argument count equals the predicate's value count and each argument
        /// `FieldName` is a key in the predicate. Example: keys `{A,B}` match arguments `[A,B]` but
        /// not `[A]`. Null is returned if none matches.
        /// </summary>
        ServiceDescriptionGet FindService(PredicateItem predicate, ServiceDescriptionGet[] getList)
        {
            if (getList.Length == 1) //Simple case, only 1 get specified
            {
                return getList[0];
            }
            else
            {
                foreach (var s in getList)
                {
                    if ((s.ArgumentFieldDescriptions == null || s.ArgumentFieldDescriptions.Length == 0) && (ReferenceEquals(predicate, null) || predicate.ValueList == null || predicate.ValueList.Count == 0))
                    {
                        return s;
                    }


                    // A null predicate or a null value list counts as zero values.
                    int preSize = (!ReferenceEquals(predicate, null) && predicate.ValueList != null) ? predicate.ValueList.Count : 0;

                    if ((s.ArgumentFieldDescriptions != null ? s.ArgumentFieldDescriptions.Length : 0) == preSize)
                    {
                        if (s.ArgumentFieldDescriptions != null)
                        {
                            bool valuesfound = true;
                            foreach (var argumentField in s.ArgumentFieldDescriptions)
                            {
                                if (!predicate.ValueList.ContainsKey(argumentField.FieldName))
                                {
                                    valuesfound = false;
                                }
                            }
                            if (valuesfound)
                            {
                                return s;
                            }

                        }

                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the `FieldName` of the first field whose value description is marked as
        /// identity. It throws `InvalidOperationException` when there is none, which
        /// `ResetIdentity` relies on.
        /// </summary>
        protected string GetIdentityFieldName(SimpleClientEditor clientEditor)
        {
            foreach(var fieldGroup in clientEditor.FieldGroupList)
            {
                foreach(var field in fieldGroup.FieldList)
                {
                    if(field.ValueDescription.IsIdentity)
                    {
                        return field.FieldName;
                    }
                }
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Clears the item's identity value and then repeats this for child items, but only where
        /// `FindEditor` allows it. The identity is reset before the loop below starts, so the
        /// dictionary being enumerated is not changed during enumeration; recursive calls change
        /// only the child items' lists.
        /// </summary>
        private void ResetIdentity(Item item, SimpleClientEditor clientEditor)
        {
            try
            {
                string fieldName = GetIdentityFieldName(clientEditor);
                
                if(!string.IsNullOrEmpty(fieldName))
                {
                    item.ValueList[fieldName] = TSIdent.Null();
                }
            }
            catch(InvalidOperationException)
            {
                //No identity, just skip.
            }
            catch(Exception)
            {
                throw;
            }
            foreach (var element in item.ValueList)
            {
                if (element.Value is TSItemList)
                {
                    var itemList = element.Value as TSItemList;
                    // `FindEditor` returns null when the field does not ask for a reset, and those
                    // children are left alone. A child list whose key matches no field's
                    // `KeyValueList` makes `FindEditor` throw, and this is not caught here.
                    var editor = FindEditor(clientEditor, element.Key);
                    if (editor != null)
                    {
                        foreach (var i in itemList.CurrentValueList)
                        {
                            ResetIdentity(i, editor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the field whose `KeyValueList` equals the key. It returns that field's child
        /// editor, or the given editor when there is no child editor, but only if
        /// `ResetIdentityOnNewFrom` is set; otherwise it returns null. If no field matches, it
        /// throws `InvalidOperationException`.
        /// </summary>
        private SimpleClientEditor FindEditor(SimpleClientEditor editor, string keyValueList)
        {
            foreach (var fieldGroup in editor.FieldGroupList)
            {
                foreach (var field in fieldGroup.FieldList)
                {
                    if (!string.IsNullOrEmpty(field.KeyValueList) && field.KeyValueList.Equals(keyValueList))
                    {
                        return (field.ResetIdentityOnNewFrom ? (field.ChildEditor != null ? field.ChildEditor : editor) : null);
                    }
                }
            }
            throw new InvalidOperationException();
        }

        #region API

        public List<Item> GetItems()
        {
            return GetItems((PredicateItem)null);
        }

        /// <summary>
        /// Counts by fetching and converting every item, so it costs as much as a full `GetItems`.
        /// </summary>
        public int GetItemsCount()
        {
            return (GetItems().Count);
        }
        /// <summary>
        /// Does the work of the get calls without opening a date-set scope; `GetItems` and `Print`
        /// open one around it. A `LocalGetItems` delegate bypasses the services entirely. Otherwise
        /// the method is found by name on the chosen get description's interface and invoked on the
        /// registered component, and each returned resource becomes an Item.
        /// </summary>
        private List<Item> internalGetItems(PredicateItem predicate)
        {
            // Clears any collection left on this thread by an earlier call, so a `ToItem` pass
            // starts without mappings.
            referenceMapCollection = null;
            if (client.LocalGetItems != null)
            {
                List<Item> items = new List<Item>();
                foreach (object t in client.LocalGetItems(predicate))
                {
                    items.Add(ToItem(null, client, null, t));
                }
                return items;
            }
            // The three nested `LogTime` scopes time the whole call, then the service call alone,
            // then the conversion alone, each under the component URI with its own suffix.
            using (LogTime.Create(client.ComponentUri))
            {
                // `FindService` can return null when no get description fits the predicate.
                ServiceDescriptionGet serviceDescriptionGet = FindService(predicate, client.ServiceGets);

               // `Type.GetMethod` with only a name throws `AmbiguousMatchException` when the
               // interface overloads that name.
               MethodInfo methodInfo = serviceDescriptionGet.Interface.GetMethod(serviceDescriptionGet.MethodName);
                if (methodInfo == null)
                {
                    throw new System.NotImplementedException(string.Format("Method {0} not found", serviceDescriptionGet.MethodName));
                }
                else
                {
                    object serverObject = getLocalComponent(serviceDescriptionGet.Interface);

                    Type resourceType = null;
                    if (serviceDescriptionGet.FieldPath != null)
                    {
                        resourceType = serviceDescriptionGet.FieldPath.ResourceType;
                    }
                    else
                    {
                        resourceType = client.ResourceType;
                    }
                    // The `Parameters` delegate turns the argument object built from the predicate
                    // into the array passed to the service method.
                    object[] parameters = serviceDescriptionGet.Parameters(PredicateItemToArguments(resourceType, serviceDescriptionGet, predicate));
                    object resources = null;

                    using (LogTime.Create(client.ComponentUri + "(db-call)"))
                    {
                        resources = methodInfo.Invoke(serverObject, parameters);
                    }

                    using (LogTime.Create(client.ComponentUri + "(Reflecting)"))
                    {
                        List<Item> itemresult = new List<Item>();
                        if (serviceDescriptionGet.GetIteratorPredicate != null)
                        {
                            // The argument object is built a second time here, so the iterator
                            // gets a fresh instance, not the one used for the call.
                            foreach (var r in serviceDescriptionGet.GetIteratorPredicate(PredicateItemToArguments(resourceType, serviceDescriptionGet, predicate), resources))
                            {
                                itemresult.Add(ToItem(null, client, null, r));
                            }
                        }
                        else if (serviceDescriptionGet.GetIterator != null)
                        {
                            foreach (var r in serviceDescriptionGet.GetIterator(resources))
                            {
                                itemresult.Add(ToItem(null, client, null, r));
                            }
                        }
                        else
                        {
                            // Without an iterator the result must be an array of a reference type.
                            // This is the only path that passes the get description to `ToItem`,
                            // so field paths are read below its `FieldPath`.
                            foreach (var r in (object[])resources)
                            {
                                itemresult.Add(ToItem(serviceDescriptionGet, client, null, r));
                            }

                        }
                        return itemresult;
                    }
                }

            }
        }
        /// <summary>
        /// Opens a date-set helper scope backed by the named period service for the length of the
        /// fetch and conversion. Disposing it at the end of the `using` block closes the scope.
        /// </summary>
        public List<Item> GetItems(PredicateItem predicate)
        {
            using (DateSetHelperSingleton.Create(new NamedDateSetStore(namedPeriodService)))
            {
                return internalGetItems(predicate);
            }
        }
        /// <summary>
        /// Each predicate gets its own scope and fetch, and the result lists keep the predicates'
        /// order.
        /// </summary>
        public List<List<Item>> GetItems(List<PredicateItem> predicateList)
        {
            List<List<Item>> itemList = new List<List<Item>>();

            foreach (PredicateItem predicate in predicateList)
            {
                itemList.Add(GetItems(predicate));
            }
            return itemList;
        }


        public int GetItemsCount(PredicateItem predicate)
        {
            // A predicate with no values is counted as an unfiltered fetch.
            if (predicate.ValueList.Count == 0)  //Check for unset all
             return GetItemsCount();

            return GetItems(predicate).Count;
        }


        public List<int> GetItemsCount(List<PredicateItem> predicateList)
        {
            List<int> itemList = new List<int>();

            foreach (PredicateItem predicate in predicateList)
            {
                itemList.Add(GetItemsCount(predicate));
            }
            return itemList;
        }

        /// <summary>
        /// Converts the predicate into a resource with the main editor and hands it, together with
        /// the action key, to the custom service description. The text that description returns is
        /// passed back.
        /// </summary>
        public string DoStuff(string actionCmdKey, PredicateItem predicateItem)
        {
            string texttoret = "";
            using (DateSetHelperSingleton.Create(new NamedDateSetStore(namedPeriodService)))
            {
                referenceMapCollection = null;
                object robject = ItemToResource(client.ResourceType, predicateItem);
                texttoret = client.ServiceDescriptionCustom.CustomAction(actionCmdKey, robject);
            }
            return texttoret;
        }



        /// <summary>
        /// Converts the item, invokes the add method with the arguments built by `Parameters`, and
        /// derives the new identity from the returned resource. A null result gives
        /// `TSIdent.Null()`. Otherwise the service's `GetIdentity` delegate is used, or else the
        /// result is converted back into an Item for the editor's `GetIdentity`. A non-`TSIdent`
        /// identity becomes null through `as`.
        /// </summary>
        public TSIdent Add(Item item)
        {
            using (DateSetHelperSingleton.Create(new NamedDateSetStore(namedPeriodService)))
            {
                referenceMapCollection = null;
                MethodInfo methodInfo = client.ServiceDescriptionAdd.Interface.GetMethod(client.ServiceDescriptionAdd.MethodName);
                if (methodInfo == null)
                {
                    throw new System.NotImplementedException(string.Format("Method {0} not found", client.ServiceDescriptionAdd.MethodName));
                }
                else
                {
                    object serverObject = getLocalComponent(client.ServiceDescriptionAdd.Interface);


                    object resource = methodInfo.Invoke(serverObject, client.ServiceDescriptionAdd.Parameters(ItemToResource(client.ResourceType, item)));
                    if (resource == null)
                    {
                        return TSIdent.Null();
                    }
                    else
                    {
                        if (client.ServiceDescriptionAdd.GetIdentity != null)
                        {
                            return client.ServiceDescriptionAdd.GetIdentity(resource) as TSIdent;
                        }
                        else
                        {
                            return client.GetIdentity(ToItem(null, client, null, resource)) as TSIdent;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a default resource and lets `NewDefaultValues` replace it when that is set. The
        /// result is converted, so the new Item carries the same value types and keys as fetched
        /// Items.
        /// </summary>
        public Item New()
        {
            using (DateSetHelperSingleton.Create(new NamedDateSetStore(namedPeriodService)))
            {
                referenceMapCollection = null;
                object resource = Activator.CreateInstance(client.ResourceType);
                if (client.NewDefaultValues != null)
                    resource = client.NewDefaultValues(resource);
                Item item = ToItem(null, client, null, resource);
                return item;
            }
        }

        /// <summary>
        /// Makes an Item from the predicate by converting it to a resource and back. Identities are
        /// then cleared at the top level and in child lists whose fields set
        /// `ResetIdentityOnNewFrom`.
        /// </summary>
        public Item NewCopy(PredicateItem predicateItem)
        {
            using (DateSetHelperSingleton.Create(new NamedDateSetStore(namedPeriodService)))
            {
                referenceMapCollection = null;
                object resource = ItemToResource(client.ResourceType, predicateItem);
                Item item = ToItem(null, client, null, resource);
                ResetIdentity(item, client);
                return item;
            }
        }

        /// <summary>
        /// Because of `Conditional("DEBUG")`, calls to this method are removed from builds that do
        /// not define `DEBUG`.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void DumpItem(Item item)
        {

            foreach (KeyValuePair<string, TSValue> v in item.ValueList)
            {
                if (v.Value is TSItemList)
                {
                    TSItemList childItem = v.Value as TSItemList;
                    foreach (Item subItem in childItem.CurrentValueList)
                    {
                    }
                }
                else
                {
                    if (!v.Value.IsNull)
                    {
                    }
                }
            }
        }

        public byte[] Print(PredicateItem predicateItem)
        {
            // Printing needs a print description with `ItemToPdf` and an item description; without
            // all three it throws `ArgumentException`. The items are fetched inside the date-set
            // scope and passed on together with the component manager.
            if (client.ServiceDescriptionPrint != null
                && client.ServiceDescriptionPrint.ItemToPdf != null
                && client.ItemDescription != null)
            {
                using (DateSetHelperSingleton.Create(new NamedDateSetStore(namedPeriodService)))
                {
                        return client.ServiceDescriptionPrint.ItemToPdf(m_cm, client.ItemDescription, internalGetItems(predicateItem));
                }
            }
            else
            {
                throw new ArgumentException();
            }

        }

        /// <summary>
        /// Passes both the original item and its converted resource to `Parameters`. If the
        /// reflected call throws, `TargetInvocationException` is unwrapped: the inner message is
        /// logged and the inner exception is rethrown. Other exceptions, including the
        /// method-not-found one thrown inside the `try`, are logged as fatal and rethrown
        /// unchanged.
        /// </summary>
        public void Update(Item item)
        {
            using (DateSetHelperSingleton.Create(new NamedDateSetStore(namedPeriodService)))
            {
                referenceMapCollection = null;
                try
                {
                    MethodInfo methodInfo = client.ServiceDescriptionUpdate.Interface.GetMethod(client.ServiceDescriptionUpdate.MethodName);
                    if (methodInfo == null)
                    {
                        throw new System.NotImplementedException(string.Format("Method {0} not found", client.ServiceDescriptionUpdate.MethodName));
                    }
                    else
                    {
                        object serverObject = getLocalComponent(client.ServiceDescriptionUpdate.Interface);

                        methodInfo.Invoke(serverObject, client.ServiceDescriptionUpdate.Parameters(item, ItemToResource(client.ResourceType, item)));
                    }
                }
                catch (System.Reflection.TargetInvocationException tie)
                {
                    string s = tie.InnerException != null ? tie.InnerException.Message : tie.Message;

                    log.Fatal("SimpleClientInterface.Update exception: {0}", s);
                    if (tie.InnerException != null)
                    {
                        throw tie.InnerException;
                    }
                    throw;
                }
                catch (System.Exception e)
                {
                    log.Fatal("SimpleClientInterface.Update exception: {0}", e.Message);
                    throw;
                }

            }
        }

        /// <summary>
        /// Converts the item and invokes the delete method with the arguments `Parameters` builds.
        /// Any failure, including a missing method, is rethrown as `UnknownException`, which
        /// carries only the original message.
        /// </summary>
        public void Delete(Item item)
        {
            using (DateSetHelperSingleton.Create(new NamedDateSetStore(namedPeriodService)))
            {
                referenceMapCollection = null;
                try
                {
                    MethodInfo methodInfo = client.ServiceDescriptionDelete.Interface.GetMethod(client.ServiceDescriptionDelete.MethodName);
                    if (methodInfo == null)
                    {
                        throw new System.NotImplementedException(string.Format("Method {0} not found", client.ServiceDescriptionDelete.MethodName));
                    }
                    else
                    {
                        object serverObject = getLocalComponent(client.ServiceDescriptionDelete.Interface);

                        methodInfo.Invoke(serverObject, client.ServiceDescriptionDelete.Parameters(ItemToResource(client.ResourceType, item)));
                    }
                }
                catch (System.Exception e)
                {
                    throw new PRITANEX.Shared.Items.UnknownException(e.Message);
                }
            }
        }

        public ItemDescription GetItemDescription()
        {
            // Delegates to the editor description, with no date-set scope or conversion.
            return client.GetItemDescription();
        }
        #endregion
    }
}
