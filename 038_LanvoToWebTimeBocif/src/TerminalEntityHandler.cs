/*
 * Maps terminal resources (TimeRTerminal) to stored Terminal entities and back. The constructor
 * sets up lookups that find a terminal by internal id, by external identifiers, or otherwise by
 * serial number and then terminal number, plus a handler that reads, loads, deletes and creates
 * the terminal's external id rows. Create, update and delete assert organizational unit rights,
 * save, write an event log entry and notify listeners. Base parameters are stored as XML text and
 * read back the same way. GetQuery picks a filter from the resource context and returns a
 * TerminalQuery; enumerating it loads the terminals once, resolves software versions by id and
 * yields only terminals the caller may read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;

// Add using for every class that you use, for instance using Hr.Classes.Entity;
using PRITANEX.Shared;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Orm;
using System.IO;
using System.Xml.Serialization;
using LanvoTo;
using PRITANEX.License;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using DS = PRITANEX.Shared.DateSet;


namespace LanvoTo.WebTime.Bocif
{
	public class TerminalEntityHandler : ManagedEntityHandler<Terminal, TimeRTerminal, TerminalResourceFilter>
	{
        /// <summary>
        /// Eager-load spec used by the id and external-id loaders so each terminal arrives with its
        /// external ids and their external systems; LoadByOther does not pass it.
        /// </summary>
        Include<Terminal.Operands> include = new Include<Terminal.Operands>(i => i.TerminalExternalIdOrNullByTerminal & i.TerminalExternalIdOrNullByTerminal.ExternalSystemOrNull);

		public TerminalEntityHandler()
		{
            this.Loader = new EntityLoader{
                 LoadById = id => QueryContext.Entities.Terminal.Load(o => o.Id == id, include).FirstOrNull(),
                 LoadByExternalId = ids => QueryContext.Entities.Terminal.Load(o => o.TerminalExternalIdOrNullByTerminal.ExternalIdentifierIn(ids), include),
                 LoadByOther = resource => { if (resource.SerialNumberSpecified) return QueryContext.Entities.Terminal.Load(o => o.SerialNo == resource.SerialNumber).FirstOrNull();
                    if (resource.TerminalNumberSpecified) return QueryContext.Entities.Terminal.Load(o => o.TerminalNo == resource.TerminalNumber).FirstOrNull();
                    return null;
                    }};

            // The resource's Id array is used as is and may be null; GetCacheKeys guards for that
            // case.
            this.GetIdentifiers = resource => resource.Id;
		
		    // Current turns each stored external id into an Identifier whose Source is the
		    // external system name. Load and Delete match on the external system id. Create adds a
		    // row under the terminal and saves it immediately, reading entity.Id.Value, so the
		    // terminal must already have an id.
		    this.ExternalIdentifiers = new ExternalIdentifierHandler{
                    Current = entity => from e in entity.TerminalExternalIdByTerminal select new Identifier {Value = e.ExternalId, Source = e.ExternalSystem.Name},
                    Load = (id, system) => QueryContext.Entities.TerminalExternalId.LoadSingleOrNull(o => o.ExternalId == id & o.ExternalSystemId == system),
                    Delete = (entity, system) => QueryContext.Entities.TerminalExternalId.Delete(o => o.TerminalId == entity.Id & o.ExternalSystemId == system),
                    Create = (entity, id, system) =>  {
                        var vehExternalId = entity.TerminalExternalIdByTerminal.New();
                        vehExternalId.ExternalSystem = system;
                        vehExternalId.ExternalId = id;
                        vehExternalId.TerminalId = entity.Id.Value;
                        vehExternalId.Save();
                    }
            };
		}


		/// <summary>
		/// Yields one key per supplied identifier, plus serial and terminal number keys when those
		/// are specified. For example, two ids and a serial number give three keys; a resource with
		/// none of these set gives no keys.
		/// </summary>
		protected override IEnumerable<string> GetCacheKeys(TimeRTerminal terminal)
		{
            if (terminal.Id != null)
                foreach (var id in terminal.Id)
                    yield return CacheKey("Id", id);
            if (terminal.SerialNumberSpecified)
                yield return CacheKey("SerialNo", terminal.SerialNumber.ToString());
            if (terminal.TerminalNumberSpecified)
                yield return CacheKey("TerminalNo", terminal.TerminalNumber.ToString());
		}


		/// <summary>
		/// The unit is resolved first so the create right can be asserted before any required field
		/// is checked or any shared type, software or time zone record is written. A missing
		/// terminal number, serial number, type or time zone throws ValueMissingException naming
		/// that field.
		/// </summary>
		protected override Terminal CreateEntity(TimeRTerminal terminal)
		{
            var entity = QueryContext.Entities.Terminal.New(e => e.TerminalExternalIdByTerminal);
            entity.Description = terminal.Description;

            // Precedence: the resource's own organizational unit, then the context unit, otherwise
            // throw. The resource unit's id is converted with ToInternalId and its Value taken.
            entity.Oid_OUId = terminal.OrganizationalUnit != null ? terminal.OrganizationalUnit.Id.ToInternalId().Value : 
                ResourceContext.OrganizationalUnitId != null ? ResourceContext.OrganizationalUnitId.Value : 
                throw ValueMissingException.ForResource<TimeRTerminal>("OrganizationalUnit");

            Authorization.AssertOrganizationalUnitRight(entity.Oid_OUId, RightsAttribute.CreateExtraTerminal);

            if (!terminal.TerminalNumberSpecified)
                throw ValueMissingException.ForResource<TimeRTerminal>("TerminalNumber");
            entity.TerminalNo = terminal.TerminalNumber;

            if (!terminal.SerialNumberSpecified)
                throw ValueMissingException.ForResource<TimeRTerminal>("SerialNumber");
            entity.SerialNo = terminal.SerialNumber;

            if (string.IsNullOrEmpty(terminal.TerminalType))
                throw ValueMissingException.ForResource<TimeRTerminal>("TerminalType");
            // Reuses an existing type with the same value or creates and saves a new one.
            entity.TerminalType = CreateTerminalType(terminal.TerminalType);

            // Each supplied software version is created or updated and the returned id stored;
            // omitted ones leave the field unset.
            if (terminal.PrimaryOperatingSystem != null)
                entity.PrimaryOSVerId = Resource.TerminalOsSoftware.CreateOrUpdate(terminal.PrimaryOperatingSystem);
            if (terminal.SecondaryOperatingSystem != null)
                entity.SecondaryOSVerId = Resource.TerminalOsSoftware.CreateOrUpdate(terminal.SecondaryOperatingSystem);
            if (terminal.PrimaryApplication != null)
                entity.PrimvaryApplicationVerId = Resource.TerminalAppSoftware.CreateOrUpdate(terminal.PrimaryApplication);
            if (terminal.SecondaryApplication != null)
                entity.SecondaryApplicationVerId = Resource.TerminalAppSoftware.CreateOrUpdate(terminal.SecondaryApplication);

            // Without supplied parameters the defaults are serialized, so the stored column always
            // receives XML text.
            if (terminal.BaseParameters == null)
                entity.BaseParameters = SerializeBaseParameters(TimeRBaseParameters.defaultBaseParameters);
            else
                entity.BaseParameters = SerializeBaseParameters(terminal.BaseParameters);

            // The time zone is checked after the type and software calls above have already run.
            if (terminal.TimeZone == null)
                throw ValueMissingException.ForResource<TimeRTerminal>("TimeZone");
            entity.TimeZoneId = Resource.TerminalTimeZone.CreateOrUpdate(terminal.TimeZone);

            // Logging and notification come after Save, and Notify reads entity.Id.Value.
            entity.Save();

            Resource.EventLog.LogEvent(String.Format("Terminal {0} skapad.", entity.Description), EventType.ResourceCreated);
            Notify.ResourceCreated(this, entity.Id.Value);
			return entity;
		}

		/// <summary>
		/// Supplied fields overwrite stored ones and most omitted fields are left alone. The four
		/// software fields are the exception: an omitted one clears the stored id. The unit from
		/// before the update is captured for the rights checks.
		/// </summary>
		protected override void UpdateEntity(TimeRTerminal terminal, Terminal terminalEntity)
		{
            var originalOUId = terminalEntity.Oid_OUId;

            if (terminal.Description != null && terminal.Description != terminalEntity.Description)
				terminalEntity.Description = terminal.Description;

            // An explicit unit on the resource wins, then the context unit; with neither, the
            // terminal keeps its current unit.
            if (terminal.OrganizationalUnit != null)
                terminalEntity.Oid_OUId = terminal.OrganizationalUnit.Id.ToInternalId().Value;
            else if (ResourceContext.OrganizationalUnitId != null)
            {
                if (terminalEntity.Oid_OUId != ResourceContext.OrganizationalUnitId.Value)
                    terminalEntity.Oid_OUId = ResourceContext.OrganizationalUnitId.Value;
            }

            if (terminal.TerminalNumberSpecified && terminal.TerminalNumber != terminalEntity.TerminalNo)
                terminalEntity.TerminalNo = terminal.TerminalNumber;
            if (terminal.SerialNumberSpecified && terminal.SerialNumber != terminalEntity.SerialNo)
                terminalEntity.SerialNo = terminal.SerialNumber;
            // Types, software versions and time zones are shared records, so the update right is
            // checked before any of them is created or changed.
            if (terminal.TerminalType != null || terminal.PrimaryOperatingSystem != null || terminal.SecondaryOperatingSystem != null
                || terminal.PrimaryApplication != null || terminal.SecondaryApplication != null || terminal.TimeZone != null)
            {
                Authorization.AssertOrganizationalUnitRight(originalOUId, RightsAttribute.UpdateExtraTerminal);
                if (terminalEntity.Oid_OUId != originalOUId)
                    Authorization.AssertOrganizationalUnitRight(terminalEntity.Oid_OUId, RightsAttribute.UpdateExtraTerminal);
            }
            if (terminal.TerminalType != null )
                terminalEntity.TerminalType = CreateTerminalType(terminal.TerminalType);
            // A null software field clears the link, so a client updating other fields must resend
            // all software versions to keep them.
            if (terminal.PrimaryOperatingSystem != null)
                terminalEntity.PrimaryOSVerId = Resource.TerminalOsSoftware.CreateOrUpdate(terminal.PrimaryOperatingSystem);
            else if (terminal.PrimaryOperatingSystem == null && terminalEntity.PrimaryOSVerId != null)
                terminalEntity.PrimaryOSVerId = null;
            if (terminal.SecondaryOperatingSystem != null)
                terminalEntity.SecondaryOSVerId = Resource.TerminalOsSoftware.CreateOrUpdate(terminal.SecondaryOperatingSystem);
            else if (terminal.SecondaryOperatingSystem == null && terminalEntity.SecondaryOSVerId != null)
                terminalEntity.SecondaryOSVerId = null;
            if (terminal.PrimaryApplication != null)
                terminalEntity.PrimvaryApplicationVerId = Resource.TerminalAppSoftware.CreateOrUpdate(terminal.PrimaryApplication);
            else if (terminal.PrimaryApplication == null && terminalEntity.PrimvaryApplicationVerId != null)
                terminalEntity.PrimvaryApplicationVerId = null;
            if (terminal.SecondaryApplication != null)
                terminalEntity.SecondaryApplicationVerId = Resource.TerminalAppSoftware.CreateOrUpdate(terminal.SecondaryApplication);
            else if (terminal.SecondaryApplication == null && terminalEntity.SecondaryApplicationVerId != null)
                terminalEntity.SecondaryApplicationVerId = null;

            // Unlike in CreateEntity, omitted base parameters keep the stored XML rather than
            // falling back to defaults.
            if (terminal.BaseParameters != null)
                terminalEntity.BaseParameters = SerializeBaseParameters(terminal.BaseParameters);
            if (terminal.TimeZone != null)
                terminalEntity.TimeZoneId = Resource.TerminalTimeZone.CreateOrUpdate(terminal.TimeZone);

            if (terminalEntity.IsDirty())
            {
                // Unless a type, software version or time zone was supplied, rights are checked
                // only when something changed, so a no-op update of other fields needs no
                // right. The original unit is always checked, and the new unit too when the
                // terminal moves. This way moving a terminal needs rights on both sides, and the
                // check runs before Save.
                Authorization.AssertOrganizationalUnitRight(originalOUId, RightsAttribute.UpdateExtraTerminal);
                if (terminalEntity.Oid_OUId != originalOUId)
                    Authorization.AssertOrganizationalUnitRight(terminalEntity.Oid_OUId, RightsAttribute.UpdateExtraTerminal);
            }

			// Logging and notification happen only when Save returns true.
			if (terminalEntity.Save())
			{
                Resource.EventLog.LogEvent(string.Format("Terminal {0} ändrad.", terminalEntity.Description), EventType.ResourceModified);
				Notify.ResourceUpdated(this, terminalEntity.Id.Value);
			}
		}

		/// <summary>
		/// The delete right is asserted on the terminal's current unit before anything is removed.
		/// </summary>
		protected override void DeleteEntity(TimeRTerminal resourceToDelete, Terminal entityToDelete)
		{
            Authorization.AssertOrganizationalUnitRight(entityToDelete.Oid_OUId, RightsAttribute.DeleteExtraTerminal);
			// The id is copied into the filter before Delete so the notification below can still
			// read it afterwards.
			Filter.Id.Set(entityToDelete.Id);
			entityToDelete.Delete();

			// The log text uses the resource's description, not the entity's.
			Resource.EventLog.LogEvent(string.Format("Terminal {0} raderad.", resourceToDelete.Description), EventType.ResourceDeleted);
			Notify.ResourceDeleted(this, Filter.Id.Value);
		}

        /// <summary>
        /// Serializes into a StringWriter and returns the whole XML document;
        /// DeserializeBaseParameters reverses it.
        /// </summary>
        public static string SerializeBaseParameters(TimeRBaseParameters baseParameters)
        {
            var stringWriter = new StringWriter();
            var serializer = new XmlSerializer(typeof(TimeRBaseParameters));
            serializer.Serialize(stringWriter, baseParameters);
            return stringWriter.GetStringBuilder().ToString();
        }

        /// <summary>
        /// A null string makes StringReader throw ArgumentNullException, and text that is not valid
        /// XML for this type makes the serializer throw.
        /// </summary>
        public static TimeRBaseParameters DeserializeBaseParameters(string baseParameters)
        {
            var stringReader = new StringReader(baseParameters);
            var serializer = new XmlSerializer(typeof(TimeRBaseParameters));
            return (TimeRBaseParameters)serializer.Deserialize(stringReader);
        }

        /// <summary>
        /// Find-or-create keyed on the type value, so terminals naming the same type share one row.
        /// </summary>
        public static TerminalType CreateTerminalType(string terminalType)
        {
            var type = QueryContext.Entities.TerminalType.LoadSingleOrNull(o => o.TerminalTypeValue == terminalType);
            if (type == null)
            {
                type = QueryContext.Entities.TerminalType.New();
                type.TerminalTypeValue = terminalType;
                type.Save();
            }
            return type;
        }

		/// <summary>
		/// Filter precedence: serial number from the context, then organizational unit, otherwise
		/// all terminals through a null predicate. Type and time zone are included because
		/// GetResultsInternal reads both for every terminal.
		/// </summary>
		public override EntityQuery GetQuery()
		{
            var include = new Include<Terminal.Operands>(i => i.TerminalTypeOrNull & i.TimeZoneOrNull & i.TerminalExternalIdOrNullByTerminal & i.TerminalExternalIdOrNullByTerminal.ExternalSystemOrNull);


            var q = new TerminalQuery();
            if (ResourceContext.TerminalSerialNo.HasValue)
                q.Query = QueryContext.Entities.Terminal.Load(o => o.SerialNo == ResourceContext.TerminalSerialNo.Value, include);
            else if (ResourceContext.OrganizationalUnitId.HasValue)
                q.Query = QueryContext.Entities.Terminal.Load(o => o.Oid_OUId == ResourceContext.OrganizationalUnitId.Value, include);
            else
                q.Query = QueryContext.Entities.Terminal.Load((PRITANEX.Shared.Orm.Predicate<Terminal.Operands>) null, include);
            if (q.Query == null)
                throw new NotSupportedException();
            // Related queries come from the view filter; GetResultsInternal checks each for null
            // before using it.
            q.AppQuery = QueryContext.ViewFilter.TryGetQuery<TerminalAppVer, TimeRSoftware, NameResourceFilter>(Resource.TerminalAppSoftware);
            q.OsQuery = QueryContext.ViewFilter.TryGetQuery<TerminalOSVer, TimeRSoftware, NameResourceFilter>(Resource.TerminalOsSoftware);
            q.ContractGroups = QueryContext.ViewFilter.TryGetQuery<Object, TerminalContractGroup, ResourceFilter>(Resource.TerminalContractGroup);
            return q;
		}

        /// <summary>
        /// Holds the terminal sequence and the optional related queries; results are built lazily
        /// when enumerated.
        /// </summary>
        public class TerminalQuery : EntityQuery
        {
            public IEnumerable<Terminal> Query { get; set; }
            public EntityHandler<TerminalAppVer, TimeRSoftware, NameResourceFilter>.EntityQuery AppQuery { get; set; }
            public EntityHandler<TerminalOSVer, TimeRSoftware, NameResourceFilter>.EntityQuery OsQuery { get; set; }
            public EntityHandler<Object, TerminalContractGroup, ResourceFilter>.EntityQuery ContractGroups { get; set; }

            protected override IEnumerable<KeyValuePair<Terminal, TimeRTerminal>> GetResultsInternal()
            {
                // Materialized once so the Any checks and the loop below do not run the query
                // again.
                var terminals = Query.ToList();
                // Related results are fetched only when there is at least one terminal and the
                // query exists, and versions are indexed by id for lookup below.
                var appVers = terminals.Any() && AppQuery != null ? AppQuery.GetIndexedDistinctResults(k => k.Id.Value) : null;
                var osVers = terminals.Any() && OsQuery != null ? OsQuery.GetIndexedDistinctResults(k => k.Id.Value) : null;
                var contractGroups = terminals.Any() && ContractGroups != null ? ContractGroups.GetResourceArray() : null;


                foreach (var terminal in terminals)
                {
                    // Terminals in units the caller may not read are skipped without error, so
                    // results can be shorter than the query.
                    if (!Authorization.TryAssertOrganizationalUnitRight(terminal.Oid_OUId, RightsAttribute.ReadForeignTerminal))
                        continue;

                    var t = new TimeRTerminal
                    {
                        Id = terminal.ToIdentifierArray(o => o.TerminalExternalIdByTerminal,
                                    e => e.ExternalId, e => e.ExternalSystem.Name, Authorization.TryAssertGlobalRight(RightsAttribute.ReadExternalIdentifier)),
                        TerminalNumber = terminal.TerminalNo,
                        TerminalNumberSpecified = true,
                        SerialNumber = terminal.SerialNo,
                        SerialNumberSpecified = true,
                        TerminalType = terminal.TerminalType.TerminalTypeValue,
                        Description = terminal.Description,
                        TimeZone = new TimeRTimeZone { Name = terminal.TimeZone.Name, TimeZone = terminal.TimeZone.TimeZoneValue },
                        BaseParameters = TerminalEntityHandler.DeserializeBaseParameters(terminal.BaseParameters),
                        OrganizationalUnit = new OrganizationalUnit { Id = terminal.Oid_OUId.ToIdentifierArray() }
                    };

                    // Without an index the software fields stay unset; with one, a null id yields
                    // null and a present id is looked up by value.
                    if (osVers != null)
                    {
                        t.PrimaryOperatingSystem = terminal.PrimaryOSVerId.HasValue ? osVers[terminal.PrimaryOSVerId.Value] : null;
                        t.SecondaryOperatingSystem = terminal.SecondaryOSVerId.HasValue ? osVers[terminal.SecondaryOSVerId.Value] : null;
                    }

                    if (appVers != null)
                    {
                        t.PrimaryApplication = terminal.PrimvaryApplicationVerId.HasValue ? appVers[terminal.PrimvaryApplicationVerId.Value] : null;
                        t.SecondaryApplication = terminal.SecondaryApplicationVerId.HasValue ? appVers[terminal.SecondaryApplicationVerId.Value] : null;
                    }

                    // Every returned terminal gets the same contract group array instance.
                    if (contractGroups != null)
                        t.ContractGroups = contractGroups;

                    yield return new KeyValuePair<Terminal, TimeRTerminal>(terminal, t);
                }
            }
        }
    }
}
