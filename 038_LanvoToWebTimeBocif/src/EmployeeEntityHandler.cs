/*
 * Serves the employee resource by turning stored employee rows into Employee resources and by
 * applying create, update and delete requests back to storage. Each stored row comes with its
 * history, its external identifiers and related queries. GetQuery picks which employee rows to
 * load from the request context and attaches the related queries. EmployeeEntityQuery then filters
 * each row by the caller's rights and the view period before building the resource. Employee
 * number and identification live in time-bounded history rows handled by EmployeeHistoryTable, and
 * contact and personal details are stored as one XML string on the employee row.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Xml.Serialization;

using LanvoTo.Entities;
using LanvoTo.Transformations;

using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;

using System.Security.Cryptography;
using System.Text;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Supplies the loader, identifier handling, query building and create, update and delete logic
	/// for the ManagedEntityHandler base. The write paths check rights through Authorization and
	/// record changes in the event log and through Notify.
	/// </summary>
	public class EmployeeEntityHandler :
		ManagedEntityHandler<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>
	{
		/// <summary>
		/// Query object returned by GetQuery, which fills its properties before results are read.
		/// Each related query property may stay null when the view does not include that resource.
		/// </summary>
		public class EmployeeEntityQuery :
			EntityHandler<EmployeeOID, Employee, EmployeeIdentifierResourceFilter>.EntityQuery
		{
			/// <summary>
			/// Employee rows to turn into resources. It must be set before GetResultsInternal runs,
			/// because it is enumerated directly there.
			/// </summary>
			public IEnumerable<EmployeeOID> Query { get; set; }
			public EntityHandler<EmploymentOID, Employment, IdentifierResourceFilter>.EntityQuery
				EmploymentQuery { get; set; }
			public EntityHandler<IOuRoleAssignment, Permission, IdentifierResourceFilter>.EntityQuery
				PermissionQuery { get; set; }
			public EntityHandler<LanvoTo.Entities.EmployeeGroup, EmployeeGroup, IdentifierResourceFilter>.EntityQuery
				EmployeeGroupQuery { get; set; }
			public EntityHandler<LanvoTo.Entities.EmployeeImage, EmployeeImage, EmployeeIdentifierResourceFilter>.EntityQuery
				EmployeeImageQuery { get; set; }
			public EntityHandler<LanvoTo.Entities.CostCentreRegistration, CostCentreRegistration, ResourceFilter>.EntityQuery
				CostCenterRegistrationQuery { get; set; }
			public EntityHandler<LanvoTo.Entities.PersonnelLedgerRegistration, PersonnelLedgerRegistration, ResourceFilter>.EntityQuery
				PersonnelLedgerRegistrationQuery { get; set; }
			public EntityHandler<LanvoTo.Entities.Registration, Registration, ResourceFilter>.EntityQuery
				RegistrationQuery { get; set; }
			/// <summary>
			/// Set from the isMessageQuery filter parameter. It lets a caller holding the send or
			/// read personal message right see employees they lack the Get right for.
			/// </summary>
			public bool IsMessageQuery { get; set; }
			/// <summary>
			/// When true, each returned employee writes an info entry to the event log.
			/// </summary>
			public bool LogViewEvent { get; set; }

			/// <summary>
			/// Reads each related query once and indexes it by employee id, so the per-employee
			/// loop below only does lookups instead of repeated queries. Results are yielded
			/// lazily, so rights checks and event logging happen as the caller enumerates.
			/// </summary>
			protected override IEnumerable<KeyValuePair<EmployeeOID, Employee>> GetResultsInternal()
			{
				// Materializes the employee rows once, before the related lookups are built.
				var queryResult = Query.ToList();

				var employmentIndexed = EmploymentQuery == null ? null :
					EmploymentQuery.GetIndexedResults(e => e.EmpId);
				// Only Employee2OURoleAssignment keys carry an employee id, so other assignment
				// kinds are dropped before indexing by that id.
				var permissionQuery = PermissionQuery == null ? null :
					PermissionQuery.GetResults()
						.Where(p => p.Key is Employee2OURoleAssignment)
						.Index(p => ((Employee2OURoleAssignment)p.Key).Oid_EmpId, p => p.Value);
				// Groups are not indexed per employee, so the same array, or null, is given to
				// every returned employee.
				var employeeGroupsArray = EmployeeGroupQuery != null ?
					EmployeeGroupQuery.GetResourceArrayOrNull() : null;
				var employeeImageIndexed = EmployeeImageQuery != null ?
					EmployeeImageQuery.GetIndexedDistinctResultsOrNull(i => i.Id.Value) : null;
				var costCentreRegistrationIndexed = CostCenterRegistrationQuery != null ?
					CostCenterRegistrationQuery.GetIndexedResultsOrNull(r => r.EmpId) : null;
				var personnelLedgerRegistrationIndexed = PersonnelLedgerRegistrationQuery != null ?
					PersonnelLedgerRegistrationQuery.GetIndexedResultsOrNull(r => r.EmpId) : null;
				var registrationIndexed = RegistrationQuery != null ?
					RegistrationQuery.GetIndexedResultsOrNull(r => r.EmpId) : null;
				// Computed once for the whole result: a full report query counts as report-all
				// only when the caller holds GetReportAll over the view period.
				var isReportAllQuery = QueryContext.IsFullReportQuery &&
					Authorization.TryAssertGlobalRightDuring(RightsAttribute.GetReportAll, QueryContext.ViewPeriod);
				var isAllowedMessageQuery = IsMessageQuery && Authorization.CurrentEmployeeId != null &&
					(Authorization.TryAssertEmployeeRight(Authorization.CurrentEmployeeId.Value, RightsAttribute.SendPersonalMessage) ||
					Authorization.TryAssertEmployeeRight(Authorization.CurrentEmployeeId.Value, RightsAttribute.ReadPersonalMessage));
				// An employee is skipped unless the caller has the Get right on them, the query is
				// report-all, or it is an allowed message query.
				foreach (var employee in queryResult)
				{
					// Check rights
					if (!Authorization.TryAssertEmployeeRight(employee.Id.Value,
						RightsAttribute.Get) && !isReportAllQuery && !isAllowedMessageQuery)
					{
						continue;
					}

					// Skips employees whose history has no row overlapping the view period. An
					// open start or end of the period is widened to DateTime.MinValue or MaxValue,
					// so an unbounded side places no limit.
					var employeeHistory = new EmployeeHistoryTable(employee);
					if (!employeeHistory.IsPartiallyValidDuring(
						QueryContext.ViewPeriod.NullableStart ?? DateTime.MinValue,
						QueryContext.ViewPeriod.NullableEnd ?? DateTime.MaxValue))
					{
						continue;
					}
					// The history row for the view period supplies the employee number and
					// identification shown below.
					var historyEntity = employeeHistory.GetHistoryEntityInPeriod(QueryContext.ViewPeriod);

					// Details stay null unless the caller holds GetDetails, so other callers get a
					// resource without contact or personal information.
					PersonalInformation personalInformation = null;
					ContactInformation contactInformation = null;
					if (Authorization.TryAssertEmployeeRight(employee.Id.Value,
						RightsAttribute.GetDetails))
					{
						DeserializeEmployeeDetails(employee.Details,
							out contactInformation, out personalInformation);
					}

					// Each sensitive field is filled only when its own right is held, and
					// otherwise left null. For employee number and identification, report-all also
					// grants access. External identifiers are passed the advanced-read or
					// report-all flag.
					var resource = new Employee
					{
						Id = employee.ToIdentifierArray(
							entity => entity.EmployeeExternalIdByOid_EmpId,
							id => id.ExternalId,
							id => id.ExternalSystem.Name,
							Authorization.TryAssertGlobalRight(RightsAttribute.AdvancedRead) || isReportAllQuery),
						Name = new EmployeeName
						{
							FirstName = employee.FirstName,
							MiddleName = employee.MiddleName,
							LastName = employee.LastName
						},
						Login = new EmployeeLogin
						{
							LoginName = employee.LoginName
						},
						PersonalInformation = personalInformation,
						ContactInformation = contactInformation,
						Image =
							Authorization.TryAssertEmployeeRight(employee.Id.Value, RightsAttribute.GetDetails) &&
							employeeImageIndexed != null ?
							employeeImageIndexed.GetValueOrNull(employee.ImageId) :
							null,
						Signature = employee.Signature,
						EmployeeNumber =
							Authorization.TryAssertEmployeeRight(employee.Id.Value, RightsAttribute.GetEmployeeNumber) ||
								isReportAllQuery ?
							historyEntity.EmpNo : null,
						Identification =
							Authorization.TryAssertEmployeeRight(employee.Id.Value, RightsAttribute.GetIdentification) ||
								isReportAllQuery ?
							historyEntity.Identification : null,
						Employments = employmentIndexed.GetArrayOrEmpty(employee.Id.Value),
						Permissions = permissionQuery.GetArrayOrEmpty(employee.Id.Value),
						CostCentreRegistrations = costCentreRegistrationIndexed.GetArrayOrEmpty(employee.Id.Value),
						PersonnelLedgerRegistrations = personnelLedgerRegistrationIndexed.GetArrayOrEmpty(employee.Id.Value),
						Registrations = registrationIndexed.GetArrayOrEmpty(employee.Id.Value),
						Groups = employeeGroupsArray,
						History = Authorization.TryAssertEmployeeRight(employee.Id.Value, RightsAttribute.GetHistoricAttributes) ?
							employeeHistory.GetHistory() : null,
						CreatedSpecified = true,
						Created = employeeHistory.CreateTime,
						DeletedSpecified = true,
						Deleted = employeeHistory.DeleteTime
					};

					// The log text embeds the formatted employee name, and the employee id is
					// stored as the entry's reference.
					if (LogViewEvent)
					{
						Resource.EventLog.LogEvent(
							"Sökt " + resource.Name.Format() + ".",
							EventType.Info,
							employee.Id.Value.ToString());
					}

					// Pairs the stored row with its resource so the caller can map between them.
					yield return new KeyValuePair<EmployeeOID, Employee>(employee, resource);
				}
			}
		}

		/// <summary>
		/// Adapts the employee's history rows to the generic HistoryTable. It names the tracked
		/// properties and converts between HistoricChange values and the serialized
		/// EmployeeHistory. That serialized form keeps events and their kinds in two parallel
		/// arrays.
		/// </summary>
		public class EmployeeHistoryTable :
			HistoryTable<EmployeeOID, LanvoTo.Entities.EmployeeHistory, EmployeeHistory>
		{
			public EmployeeHistoryTable(EmployeeOID employee) :
				base(employee, employee.EmployeeHistoryByOid_EmpId)
			{
			}

			/// <summary>
			/// Only employee number and identification are tracked over time.
			/// </summary>
			protected override IEnumerable<PropertyOperand> GetProperties()
			{
				return new PropertyOperand[]
				{
					LanvoTo.Entities.EmployeeHistory.Op.EmpNo,
					LanvoTo.Entities.EmployeeHistory.Op.Identification
				};
			}

			/// <summary>
			/// Builds the two arrays in step: each event added to items gets its kind added to
			/// itemsType at the same index, which GetHistoricChanges relies on when reading back. A
			/// Change on any property other than the two tracked ones adds nothing.
			/// </summary>
			public override EmployeeHistory GetHistory()
			{
				var items = new List<HistoricEvent>();
				var itemsType = new List<EmployeeHistoryType>();

				foreach (var change in GetChanges())
				{
					switch (change.Type)
					{
						case HistoricChangeType.Create:
							items.Add(new HistoricCreateEvent { Time = change.Time });
							itemsType.Add(EmployeeHistoryType.Created);
							break;
						case HistoricChangeType.Delete:
							items.Add(new HistoricDeleteEvent { Time = change.Time });
							itemsType.Add(EmployeeHistoryType.Deleted);
							break;
						case HistoricChangeType.Change:
							if (change.Property.Equals(LanvoTo.Entities.EmployeeHistory.Op.EmpNo))
							{
								items.Add(new HistoricValueChangeEvent
								{
									Time = change.Time,
									OldValue = (string)change.OldValue,
									NewValue = (string)change.NewValue
								});
								itemsType.Add(EmployeeHistoryType.EmpNoChanged);
							}
							else if (change.Property.Equals(LanvoTo.Entities.EmployeeHistory.Op.Identification))
							{
								items.Add(new HistoricValueChangeEvent
								{
									Time = change.Time,
									OldValue = (string)change.OldValue,
									NewValue = (string)change.NewValue
								});
								itemsType.Add(EmployeeHistoryType.IdentificationChanged);
							}
							break;
					}
				}

				return new EmployeeHistory
				{
					Items = items.ToArray(),
					ItemsElementName = itemsType.ToArray()
				};
			}

			/// <summary>
			/// Inverse of GetHistory: reads Items and ItemsElementName at the same index, so
			/// ItemsElementName must be at least as long as Items. A null Items yields no changes,
			/// and a kind outside the four handled yields nothing for that index.
			/// </summary>
			protected override IEnumerable<HistoricChange> GetHistoricChanges(EmployeeHistory history)
			{
				if (history.Items != null)
				{
					for (var i = 0; i < history.Items.Length; i++)
					{
						var historicEvent = history.Items[i];
						switch (history.ItemsElementName[i])
						{
							case EmployeeHistoryType.Created:
								yield return new HistoricChange(historicEvent.Time, HistoricChangeType.Create);
								break;
							case EmployeeHistoryType.Deleted:
								yield return new HistoricChange(historicEvent.Time, HistoricChangeType.Delete);
								break;
							case EmployeeHistoryType.EmpNoChanged:
								// Value-change events are cast to HistoricValueChangeEvent, and
								// the kind stored at the same index decides which tracked property
								// the change belongs to.
								yield return new HistoricChange(historicEvent.Time, LanvoTo.Entities.EmployeeHistory.Op.EmpNo,
									((HistoricValueChangeEvent)historicEvent).OldValue,
									((HistoricValueChangeEvent)historicEvent).NewValue);
								break;
							case EmployeeHistoryType.IdentificationChanged:
								yield return new HistoricChange(historicEvent.Time, LanvoTo.Entities.EmployeeHistory.Op.Identification,
									((HistoricValueChangeEvent)historicEvent).OldValue,
									((HistoricValueChangeEvent)historicEvent).NewValue);
								break;
						}
					}
				}
			}

			/// <summary>
			/// Both tracked properties must be unique across overlapping validity periods.
			/// CreateEntity and UpdateEntity catch a clash as HistoricValueNotUniqueException
			/// around Synchronize.
			/// </summary>
			protected override IEnumerable<PropertyOperand> GetUniqueProperties()
			{
				return new PropertyOperand[] { LanvoTo.Entities.EmployeeHistory.Op.EmpNo, LanvoTo.Entities.EmployeeHistory.Op.Identification };
			}

			/// <summary>
			/// Returns the ids of employees holding the same value for the property during an
			/// overlapping period, for the uniqueness check.
			/// </summary>
			protected override IEnumerable<int> LoadOidsForUniqueAssertion(HistoricValue historicValue)
			{
				// A null identification should not be checked
				if (historicValue.Property.Equals(LanvoTo.Entities.EmployeeHistory.Op.Identification) &&
					string.IsNullOrEmpty((string)historicValue.Value))
				{
					// An empty identification returns no ids, so any number of employees may leave
					// it blank at the same time.
					return new int[0];
				}
				// Matches history rows whose property equals the given value and whose validity
				// overlaps the value's period. It then projects the first column, the employee id,
				// to int.
				return QueryContext.Entities.EmployeeHistory.Load(
					v => v.Oid_EmpId,
					o => historicValue.Property == historicValue.Value &
						o.PartiallyValidDuring(historicValue.ValidPeriod),
					null, null, null,
					d => (int)d[0]);
			}
		}

		/// <summary>
		/// Shared logger for this handler, used to report the license employee count.
		/// </summary>
		private static PRITANEX.Logger.Log log = PRITANEX.Logger.LogHandler.CreateLogger("resource.employee");
		/// <summary>
		/// Eager-loads the history rows, the external ids and each id's external system together
		/// with the employee, for the loader delegates below.
		/// </summary>
		private Include<EmployeeOID.Operands> include =
			new Include<EmployeeOID.Operands>(i => i.EmployeeHistoryOrNullByOid_EmpId & i.EmployeeExternalIdOrNullByOid_EmpId & i.EmployeeExternalIdOrNullByOid_EmpId.ExternalSystemOrNull);

		/// <summary>
		/// Wires the delegates used to find an existing employee: by internal id, by external
		/// identifiers, or by employee number within the view period.
		/// </summary>
		public EmployeeEntityHandler()
		{
			// LoadByOther returns null when the resource has no employee number, so such a
			// resource is matched only by its identifiers. Otherwise it takes the first employee
			// whose history in the view period has that number.
			Loader = new EntityLoader
			{
				LoadById = id => QueryContext.Entities.EmployeeOID.Load(o => o.Id == id, include).FirstOrNull(),
				LoadByExternalId = ids => QueryContext.Entities.EmployeeOID.Load(
					o => o.EmployeeExternalIdOrNullByOid_EmpId.ExternalIdentifierIn(ids), include),
				LoadByOther = resource => string.IsNullOrEmpty(resource.EmployeeNumber) ? null :
					QueryContext.Entities.EmployeeOID.Load(o =>
						o.EmployeeHistoryOrNullByOid_EmpId.EmpNo == resource.EmployeeNumber &
						o.EmployeeHistoryOrNullByOid_EmpId.PartiallyValidDuring(QueryContext.ViewPeriod), include).
						FirstOrNull()
			};

			GetIdentifiers = e => e.Id;

			// Maps external identifiers to EmployeeExternalId rows, each pairing a value with an
			// external system. Delete removes the ids the employee holds for one system.
			ExternalIdentifiers = new ExternalIdentifierHandler
			{
				Current = entity => entity.EmployeeExternalIdByOid_EmpId.Select(
					e => new Identifier { Value = e.ExternalId, Source = e.ExternalSystem.Name }),
				Load = (id, system) => QueryContext.Entities.EmployeeExternalId.LoadSingleOrNull(
					o => o.ExternalId == id & o.ExternalSystemId == system),
				Delete = (entity, system) =>
					QueryContext.Entities.EmployeeExternalId.Delete(
						o => o.Oid_EmpId == entity.Id.Value & o.ExternalSystemId == system),
				Create = (entity, id, system) =>
				{
					// The row is created through the employee's collection, then system, value and
					// owning employee id are set before Save writes it.
					var e = entity.EmployeeExternalIdByOid_EmpId.New();
					e.ExternalSystem = system;
					e.ExternalId = id;
					e.Oid_EmpId = entity.Id.Value;
					e.Save();
				}
			};
		}

		/// <summary>
		/// Yields one cache key per identifier plus one for the employee number, so a cached
		/// resource can be found by any of them. A resource with neither yields no keys.
		/// </summary>
		protected override IEnumerable<string> GetCacheKeys(Employee resource)
		{
			if (resource.Id != null)
			{
				foreach (var id in resource.Id)
				{
					yield return CacheKey("Id", id);
				}
			}
			if (!string.IsNullOrEmpty(resource.EmployeeNumber))
			{
				yield return CacheKey("EmpNo", resource.EmployeeNumber);
			}
		}

		/// <summary>
		/// Order matters here: rights and license come first, then the row is saved to obtain its
		/// id. Only after that are history rows and related collections created, because they refer
		/// to that id.
		/// </summary>
		protected override EmployeeOID CreateEntity(Employee employee)
		{
			// Authorize
			if (ResourceContext.ResourceMembershipId != null)
			{
				Authorization.AssertResourceMembershipRight(
					ResourceContext.ResourceMembershipId.Value, RightsAttribute.Create);
			}
			else if (ResourceContext.EmploymentId != null)
			{
				Authorization.AssertEmploymentRight(
					ResourceContext.EmploymentId.Value, RightsAttribute.Create);
			}
			else
			{
				Authorization.TryAssertGlobalRight(RightsAttribute.Create);
			}

			// Check license and perform update on global counter
			AssertLicenseAndIncrementEmployees();

			// Create entity
			var entity = QueryContext.Entities.EmployeeOID.New(i => i.EmployeeExternalIdByOid_EmpId);

			// Check that essential values exists
			if (employee.Name == null || string.IsNullOrEmpty(employee.Name.LastName))
			{
				// Last name is required, while first and middle names may be null.
				throw ValueMissingException.ForResource<Employee>("LastName");
			}
			// A new employee needs a start date because it becomes the From of the first history
			// row, so an open-ended start is rejected.
			if (QueryContext.ViewPeriod.NullableStart == null)
			{
				throw new InvalidValueException("Fråndatum kan inte vara permanent.\nAnge ett giltigt fråndatum.");
			}

			// Assign values and save to generate Id
			entity.FirstName = employee.Name.FirstName;
			entity.MiddleName = employee.Name.MiddleName;
			entity.LastName = employee.Name.LastName;
			entity.Signature = employee.Signature;

			// Login is optional. When given, the name must not already be taken, and the password
			// is stored only as its hash; an empty password hashes to null.
			if (employee.Login != null && !string.IsNullOrEmpty(employee.Login.LoginName))
			{
				CheckLoginUsername(employee.Login.LoginName);
				entity.LoginName = employee.Login.LoginName;
				entity.Password = GeneratePasswordHash(employee.Login.LoginPassword);
			}

			// Details are written even when both parts are null, which gives an XML Employee with
			// no contact or personal data.
			entity.Details = SerializeEmployeeDetails(employee.ContactInformation, employee.PersonalInformation);

			// Create image
			if (employee.Image != null)
			{
				// The image is stored separately, and only its id is kept on the employee.
				entity.ImageId = Resource.EmployeeImage.Create(employee.Image);
			}

			// Saving here assigns the id that the event log, the internal identifier and the
			// history rows below depend on.
			entity.Save();

			// Log create
			Resource.EventLog.LogEvent(
				string.Format("Ny anställd {0} skapad.",
					employee.Name.Format()),
				EventType.Create,
				entity.Id.Value.ToString());

			// Set internal identifier
			Filter.InternalIdentifier.Set(entity.Id);

			// Create history
			var employeeHistory = QueryContext.Entities.EmployeeHistory.New();
			// The first history row covers the view period, and a null end leaves it open.
			employeeHistory.From = QueryContext.ViewPeriod.NullableStart;
			employeeHistory.To = QueryContext.ViewPeriod.NullableEnd;

			// The employee number is required for that history row.
			if (string.IsNullOrEmpty(employee.EmployeeNumber))
			{
				throw ValueMissingException.ForResource<Employee>("EmployeeNumber");
			}
			employeeHistory.EmpNo = employee.EmployeeNumber;
			employeeHistory.Identification = employee.Identification;

			// Save employee and create history
			var historyTable = new EmployeeHistoryTable(entity);

			// Without submitted history, the single row built above becomes the history, and
			// Created and Deleted apply only when their Specified flags are set. With submitted
			// history, AddChanges combines its events with that row.
			if (employee.History == null)
			{
				historyTable.AddHistoryEntity(employeeHistory);
				if (employee.CreatedSpecified)
				{
					historyTable.CreateTime = employee.Created;
				}
				if (employee.DeletedSpecified)
				{
					historyTable.DeleteTime = employee.Deleted;
				}
			}
			else
			{
				historyTable.AddChanges(employee.History, employeeHistory);
			}

			try
			{
				// Synchronize writes the history rows, and the created notice is sent only if it
				// returns without throwing.
				historyTable.Synchronize();

				Notify.ResourceCreated(this, entity.Id.Value);
			}
			catch (HistoricValueNotUniqueException e)
			{
				// Uniqueness clashes on the two tracked properties become localized
				// InvalidValueException messages, and a clash on any other property is rethrown
				// unchanged.
				if (e.Property.Equals(
					LanvoTo.Entities.EmployeeHistory.Op.EmpNo))
				{
					throw new InvalidValueException(Localization.GetText(
						Texts.EmployeeNumberNotHistoricallyUnique));
				}
				else if (e.Property.Equals(
					LanvoTo.Entities.EmployeeHistory.Op.Identification))
				{
					throw new InvalidValueException(Localization.GetText(
						Texts.EmployeeIdentificationNotHistoricallyUnique));
				}
				throw;
			}

			// Related collections are created after the employee and its history exist.
			Resource.Employment.CreateCollection(employee.Employments);
			Resource.Permission.CreateCollection(employee.Permissions);
			Resource.Registration.CreateCollection(employee.Registrations);
			Resource.CostCentreRegistration.CreateCollection(employee.CostCentreRegistrations);
			Resource.PersonnelLedgerRegistration.CreateCollection(employee.PersonnelLedgerRegistrations);

			return entity;
		}

		/// <summary>
		/// Builds one part of the identification conflict message: the other employee's number and
		/// names, and the period of the clashing history row. A null From or To formats as an empty
		/// string and shows the open-ended text instead. Otherwise the first ten characters of the
		/// culture-formatted date are kept.
		/// </summary>
		private string MakeIdentificationIntervalErrorText(LanvoTo.Entities.EmployeeHistory employeeHistory)
		{
			string fromText, toText;

			fromText = employeeHistory.From.ToString().Length > 0 ? employeeHistory.From.ToString().Substring(0, 10) : "Permanent";
			toText = employeeHistory.To.ToString().Length > 0 ? employeeHistory.To.ToString().Substring(0, 10) : "Alltid";

			// Finds the employee owning the history row to read its last and first names.
			var id = QueryContext.Entities.EmployeeOID.Load(o => o.Id != null).Where(o => o.Id == employeeHistory.Oid_EmpId);

			var identificationIntervalErrorString =
					"Anställd:\n " + employeeHistory.EmpNo + ", " + id.First().LastName + ", " + id.First().FirstName +
					"\nPeriod:\n" + fromText + " Till"  + " " + toText;
			return identificationIntervalErrorString;
		}

		/// <summary>
		/// Returns true when the update period's start or its end falls inside the history row's
		/// period, counting the row's start as exclusive and its end as inclusive. Open ends become
		/// DateTime.MinValue or MaxValue. For a row from day 10 to day 20, an update from day 15 to
		/// day 30 gives true by its start. An update from day 5 to day 10 gives false, because
		/// neither 5 nor 10 is after day 10.
		/// </summary>
		private bool CheckIfIdentificationIntervalExist(LanvoTo.Entities.EmployeeHistory employeeHistory,	ViewPeriod updateperiod)
		{
			var start = (employeeHistory.From != null) ? employeeHistory.From.Value : DateTime.MinValue;
			var to = (employeeHistory.To != null) ? employeeHistory.To.Value : DateTime.MaxValue;

			var start2 = (updateperiod.NullableStart != null) ? updateperiod.NullableStart.Value : DateTime.MinValue;
			var to2 = (updateperiod.NullableEnd != null) ? updateperiod.NullableEnd.Value : DateTime.MaxValue;

			if (start2 > start && start2 <= to)
			{
				return true;
			}
			if (to2 > start && to2 <= to)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rejects an identification that another employee's history row holds in a period
		/// overlapping the given one. Rows owned by empid itself are ignored, so re-saving the same
		/// value passes.
		/// </summary>
		private void CheckIdentification(int empid, string identification, ViewPeriod period)
		{
			bool testa = false;
			var errotext =
				"Kortnummer:\n" + identification + " är upptaget.\n";

			var idlist = QueryContext.Entities.EmployeeHistory.Load(o => o.Identification != null &
					o.Identification == identification).ToList();

			if (idlist.Any()) // detta betyder att vi har identifieringen upptagen
			{
				// Every overlapping row of another employee adds its description to the message,
				// and the exception is thrown only after all rows have been checked.
				for (int i = 0; i <= idlist.Count() - 1; i++)
				{
					if (idlist[i].Oid_EmpId != empid)
					{
						if (CheckIfIdentificationIntervalExist(idlist[i], period))
						{
							testa = true;
							errotext += MakeIdentificationIntervalErrorText(idlist[i]);
							errotext += "\n";
						}
					}
				}
				if (testa)
				{
					throw new InvalidValueException(errotext);
				}
			}
		}

		/// <summary>
		/// Compares login names case-insensitively by lowering both sides, so a name differing only
		/// in case counts as taken. The message names the first holder found.
		/// </summary>
		private void CheckLoginUsername(string username)
		{
			var logins =
				QueryContext.Entities.EmployeeOID.Load(o => o.LoginName != null).
					Where(o => o.LoginName.ToLower() == username.ToLower());

			if (logins.Any())
			{
				throw new InvalidValueException("Användarnamnet är upptaget av: " +
					logins.First().LastName + ", " + logins.First().FirstName);
			}
		}

		/// <summary>
		/// Blocks edits once employment has ended. A null entity, missing history or any open-ended
		/// history row returns without checking. Otherwise the latest To must not be before today:
		/// a latest To of yesterday throws, while a latest To of today passes because Today is not
		/// greater.
		/// </summary>
		private void CheckEmploymentPeriod(EmployeeOID employeeEntity)
		{
			if (employeeEntity == null || employeeEntity.EmployeeHistoryByOid_EmpId == null ||
				employeeEntity.EmployeeHistoryByOid_EmpId.Any(o => o.To == null))
			{
				return;
			}

			var maxTo = employeeEntity.EmployeeHistoryByOid_EmpId.
				HavingMaxOrDefault((a, b) => a.To.Value.CompareTo(b.To.Value)).To.Value;
			if (DateTime.Today > maxTo)
			{
				throw new InvalidValueException("Personens anställningsperiod är avslutad");
			}
		}

		/// <summary>
		/// Checks the license, then keeps a cached count of employees for the license limit and
		/// raises it by one for the employee being created.
		/// </summary>
		private void AssertLicenseAndIncrementEmployees()
		{
			// Check license
			PRITANEX.License.LicenseRuntimeCaller.LicenseObjectValid(
				"Tidregistrering/Personregister");

			// Do not step on each others toes
			var counterCache = QueryContext.EntityCache.GetCache<int>(
				typeof(PRITANEX.License.LicenseRuntimeCaller));

			// Check and load cache atomically
			var employeeCounter = 0;
			var licenseValueKey = CacheKey("Tidregistrering/Personregister", "Antal personer");
			// On first use, the count is seeded from the database as the number of distinct
			// Oid_EmploymentId values among employments with no end or an end after today. Later
			// calls reuse the cached value. For example, 41 such employments give 41 to the
			// license check, after which the cache holds 42 and the log reports 42.
			if (!counterCache.TryGetValue(licenseValueKey, out employeeCounter))
			{
				counterCache[licenseValueKey] = employeeCounter = QueryContext.Entities.Employment
					.Load(o => o.To == null | o.To > DateTime.Today)
					.Distinct(o => o.Oid_EmploymentId)
					.Count();
			}

			// Check counter against license
			try
			{
				PRITANEX.License.LicenseRuntimeCaller.LicenseObjectParameterLessValid(
					"Tidregistrering/Personregister",
					"Antal personer",
					employeeCounter);
			}
			catch (PRITANEX.License.LicenseParameterException)
			{
				// A license parameter failure becomes a plain Exception with a user-facing
				// message, and the counter is not incremented in that case.
				throw new Exception("Ni har inga aktiva anställningar kvar i er licens, vänligen kontakta kundsupport.");
			}

			// Increments the cached entry rather than the local copy, so the next create in the
			// same cache starts from the new total.
			counterCache[licenseValueKey] = counterCache[licenseValueKey] + 1;
			log.Info("{0} employees in database.", employeeCounter + 1);
		}

		/// <summary>
		/// Applies only the sections the request supplies, and a null section leaves the stored
		/// value alone. Each scalar is assigned only when it differs. The IsDirty checks afterwards
		/// make the matching write right, and the ended-employment check, apply only when something
		/// really changed.
		/// </summary>
		protected override void UpdateEntity(Employee employee, EmployeeOID employeeEntity)
		{
			// Check if this is a view recal query
			if (Filter.Parameters != null && Filter.Parameters.ContainsKey("recalculate") &&
				Filter.Parameters["recalculate"] == "true")
			{
				// Invalidate workpass period
				WorkpassCalculator.InvalidatePeriodForEmployee(
					employeeEntity.Id.Value,
					QueryContext.ViewPeriod,
					InvalidWorkpassPolicy.Throw);
				// A recalculate request only invalidates the workpass period for the view and
				// returns, and nothing else in the request is applied.
				return;
			}

			var updated = false;

			Filter.InternalIdentifier.Set(employeeEntity.Id);

			// Update Name
			if (employee.Name != null)
			{
				// When a name section is sent, both first and last names are required, even if
				// only the middle name is to change.
				if (string.IsNullOrEmpty(employee.Name.FirstName))
				{
					throw new InvalidValueException("Förnamn kan inte vara tomt.");
				}
				if (string.IsNullOrEmpty(employee.Name.LastName))
				{
					throw new InvalidValueException("Efternamn kan inte vara tomt.");
				}

				if (employee.Name.FirstName != null && employeeEntity.FirstName != employee.Name.FirstName)
				{
					employeeEntity.FirstName = employee.Name.FirstName;
				}
				if (employee.Name.MiddleName != null && employeeEntity.MiddleName != employee.Name.MiddleName)
				{
					employeeEntity.MiddleName = employee.Name.MiddleName;
				}
				if (employee.Name.LastName != null && employeeEntity.LastName != employee.Name.LastName)
				{
					employeeEntity.LastName = employee.Name.LastName;
				}

				if (QueryContext.Entities.EmployeeOID.IsDirty(employeeEntity, o =>
					o.FirstName | o.MiddleName | o.LastName))
				{
					CheckEmploymentPeriod(employeeEntity);
					Authorization.AssertEmployeeRight(employeeEntity.Id.Value, RightsAttribute.WriteName);
				}
			}
			// Update Login
			if (employee.Login != null)
			{
				// A changed login name is checked for uniqueness when non-empty and logged with
				// the old and new names. An empty name then clears both login and password.
				if (employee.Login.LoginName != null &&
					employeeEntity.LoginName != employee.Login.LoginName)
				{
					if (employee.Login != null && !string.IsNullOrEmpty(employee.Login.LoginName))
					{
						CheckLoginUsername(employee.Login.LoginName);
					}

					// Log changed login name
					Resource.EventLog.LogEvent(
						string.Format("Login ändrat från {0} till {1}",
							employeeEntity.LoginName,
							employee.Login.LoginName),
						EventType.Update,
						employee.Id.ToInternalId().Value.ToString());

					if (employee.Login.LoginName == "")
					{
						employeeEntity.LoginName = null;
						employeeEntity.Password = null;
					}
					else
					{
						employeeEntity.LoginName = employee.Login.LoginName;
					}
				}

				// The new password is hashed and compared with the stored hash, and it is replaced
				// only when the comparison reports a difference.
				if (!string.IsNullOrEmpty(employee.Login.LoginPassword))
				{
					var password = GeneratePasswordHash(employee.Login.LoginPassword);
					if (!employeeEntity.Password.CompareTo(password))
					{
						employeeEntity.Password = password;
					}
				}

				// WriteLogin is asserted without a date, unlike the name, signature and details
				// rights.
				if (QueryContext.Entities.EmployeeOID.IsDirty(employeeEntity, o =>
					o.LoginName | o.Password))
				{
					Authorization.AssertEmployeeRightNoDate(employeeEntity.Id.Value, RightsAttribute.WriteLogin);
				}
			}

			// Identification is only validated here, and the value itself is written later through
			// the history table. Sending it without the read right is refused, and an empty value
			// skips the clash check.
			if (employee.Identification != null)
			{
				if (Authorization.TryAssertEmployeeRight(employeeEntity.Id.Value, RightsAttribute.GetIdentification))
				{
					if (!string.IsNullOrEmpty(employee.Identification))
					{
						CheckIdentification(employee.Id.ToInternalId().Value, employee.Identification, QueryContext.ViewPeriod);
					}
				}
				else
				{
					throw new InvalidValueException("Rättighet Anställd-Läs kortnummer saknas!");
				}
			}

			// A differing signature is logged with its old and new values before it is applied.
			if (employee.Signature != null)
            {
				if (employeeEntity.Signature != employee.Signature)
                {
					Resource.EventLog.LogEvent(
						string.Format("Signatur ändrat från {0} till {1}",
						employeeEntity.Signature,
						employee.Signature),
						EventType.Update,
						employee.Id.ToInternalId().Value.ToString());

					employeeEntity.Signature = employee.Signature;
				}

				if (QueryContext.Entities.EmployeeOID.IsDirty(employeeEntity, o =>
					o.Signature))
				{
					CheckEmploymentPeriod(employeeEntity);
					Authorization.AssertEmployeeRight(employeeEntity.Id.Value, RightsAttribute.WriteSignature);
				}
			}

			// Update Details
			if (employee.ContactInformation != null || employee.PersonalInformation != null)
			{
				// Sending details needs the GetDetails right. The stored XML is read first, so a
				// request carrying only one part keeps the other part as stored. The merged XML
				// replaces the stored text only when the two differ.
				if (Authorization.TryAssertEmployeeRight(employeeEntity.Id.Value, RightsAttribute.GetDetails))
				{

					ContactInformation contactInformation;
					PersonalInformation personalInformation;
					DeserializeEmployeeDetails(employeeEntity.Details,
						out contactInformation, out personalInformation);

					var details = SerializeEmployeeDetails(
						employee.ContactInformation != null ? employee.ContactInformation : contactInformation,
						employee.PersonalInformation != null ? employee.PersonalInformation : personalInformation);

					if (employeeEntity.Details != details)
					{
						employeeEntity.Details = details;
					}

					if (QueryContext.Entities.EmployeeOID.IsDirty(employeeEntity, o =>
						o.Details))
					{
						CheckEmploymentPeriod(employeeEntity);
						Authorization.AssertEmployeeRight(employeeEntity.Id.Value, RightsAttribute.UpdateDetails);
					}
                }
                else
                {
					throw new InvalidValueException("Rättighet Anställd-Läs persondetaljer saknas!");
				}
			}

			// Update Image
			if (employee.Image != null)
			{
				// An image section whose Image is null removes the image link; otherwise the image
				// is created or updated and its id stored. Both cases need UpdateDetails, but only
				// the second runs the ended-employment check.
				if (Authorization.TryAssertEmployeeRight(employeeEntity.Id.Value, RightsAttribute.GetDetails))
				{
					if (employee.Image.Image == null)
					{
						Authorization.AssertEmployeeRight(employeeEntity.Id.Value, RightsAttribute.UpdateDetails);
						employeeEntity.ImageId = null;
					}
					else
					{
						CheckEmploymentPeriod(employeeEntity);
						Authorization.AssertEmployeeRight(employeeEntity.Id.Value, RightsAttribute.UpdateDetails);

						// Don't bother fetching current image to check difference,
						// if that's required the create should check and return existing entity.
						employeeEntity.ImageId = Resource.EmployeeImage.CreateOrUpdate(employee.Image);
					}
				}
				else
				{
					throw new InvalidValueException("Rättighet Anställd-Läs persondetaljer saknas!");
				}
			}
			// Saves the employee row before the history step, and its result seeds updated, which
			// the history result is combined with.
			updated = employeeEntity.Save();

			// Update History
			var properties = new Dictionary<PropertyOperand, object>();
			// Only non-null values enter the properties map, so an omitted number or
			// identification leaves its history untouched. An empty identification is kept and
			// stored as empty, while an empty employee number is refused.
			if (employee.Identification != null)
			{
				properties[LanvoTo.Entities.EmployeeHistory.Op.Identification] = employee.Identification;
			}
			if (employee.EmployeeNumber != null)
			{
				// Check that we are not trying to set employee number to null (but not for images)
                if (!string.IsNullOrEmpty(employee.EmployeeNumber))
                {
					properties[LanvoTo.Entities.EmployeeHistory.Op.EmpNo] = employee.EmployeeNumber;
				}
                else
                {
					throw new InvalidValueException("Anställningsnummer kan inte vara tomt.");
				}
			}
			// The history table is used only when a tracked value, submitted history or a Created
			// or Deleted flag is present.
			if (properties.Count > 0 ||
				employee.History != null ||
				employee.CreatedSpecified || employee.DeletedSpecified)
			{
				var historyTable = new EmployeeHistoryTable(employeeEntity);
				if (employee.History == null)
				{
					// Moving the creation time needs a non-default date, no account ledger
					// transactions before the new time, and the UpdateEmployeeHistory right. The
					// change is logged with both times.
					if (employee.CreatedSpecified && employee.Created != historyTable.CreateTime)
					{
						if (employee.Created == default(DateTime))
						{
							throw new InvalidValueException(
								"Fråndatum kan inte vara permanent.\nAnge ett giltigt fråndatum.");
						}

						CheckAccountLedgerBeforeDate(employee.Created, employee.Id.ToInternalId().Value);
						Authorization.AssertEmployeeRight(employeeEntity.Id.Value, RightsAttribute.UpdateEmployeeHistory);

						Resource.EventLog.LogEvent(
							string.Format("Aktiverings datum ändrat från {0} till {1}",
								historyTable.CreateTime.ToString("yyyy-MM-dd HH:mm"),
								employee.Created.ToString("yyyy-MM-dd HH:mm")),
							EventType.Update,
							employee.Id.ToInternalId().Value.ToString());

						historyTable.CreateTime = employee.Created;
					}
					// Moving the deletion time is refused while any employment or primary resource
					// membership of the employee starts after the new time.
					if (employee.DeletedSpecified && employee.Deleted != historyTable.DeleteTime)
					{
						Authorization.AssertEmployeeRight(employeeEntity.Id.Value, RightsAttribute.UpdateEmployeeHistory);

						CheckEmploymentAfterDate(employee.Deleted, employee.Id.ToInternalId().Value);
						CheckResourceMembershipAfterDate(employee.Deleted, employee.Id.ToInternalId().Value);

						Resource.EventLog.LogEvent(
							string.Format("Avslutad datum ändrat från {0} till {1}",
								historyTable.DeleteTime.ToString("yyyy-MM-dd HH:mm"),
								employee.Deleted.ToString("yyyy-MM-dd HH:mm")),
							EventType.Update,
							employee.Id.ToInternalId().Value.ToString());

						historyTable.DeleteTime = employee.Deleted;
					}
					// The collected values apply over the view period, with open ends widened to
					// DateTime.MinValue or MaxValue.
					historyTable.AddUpdates(QueryContext.ViewPeriod.NullableStart ?? DateTime.MinValue,
						QueryContext.ViewPeriod.NullableEnd ?? DateTime.MaxValue, properties);
				}
				else
				{
					Authorization.AssertEmployeeRight(employeeEntity.Id.Value, RightsAttribute.UpdateEmployeeHistory);
					historyTable.AddChanges(employee.History, properties);
				}
                // Changing a tracked value also requires its own historic right, and the log
                // records only the new value.
                if (historyTable.HasBeenUpdated(LanvoTo.Entities.EmployeeHistory.Op.Identification))
                {
					Authorization.AssertEmployeeRight(employeeEntity.Id.Value, RightsAttribute.HistoricOp08);

					Resource.EventLog.LogEvent(
							string.Format("Kortnummer ändrat till {0}", employee.Identification),
							EventType.Update,
							employee.Id.ToInternalId().Value.ToString());
				}
				if (historyTable.HasBeenUpdated(LanvoTo.Entities.EmployeeHistory.Op.EmpNo))
				{
					Authorization.AssertEmployeeRight(employeeEntity.Id.Value, RightsAttribute.HistoricOp07);

					Resource.EventLog.LogEvent(
							string.Format("Anställningsnummer ändrat till {0}", employee.EmployeeNumber),
							EventType.Update,
							employee.Id.ToInternalId().Value.ToString());
				}
				try
				{
					// Synchronize is placed first so it runs even when updated is already true,
					// since the other order would short-circuit and skip it.
					updated = historyTable.Synchronize() || updated;
				}
				catch (HistoricValueNotUniqueException e)
				{
					if (e.Property.Equals(
						LanvoTo.Entities.EmployeeHistory.Op.EmpNo))
					{
						throw new InvalidValueException(Localization.GetText(
							Texts.EmployeeNumberNotHistoricallyUnique));
					}
					else if (e.Property.Equals(
						LanvoTo.Entities.EmployeeHistory.Op.Identification))
					{
						throw new InvalidValueException(Localization.GetText(
							Texts.EmployeeIdentificationNotHistoricallyUnique));
					}
					throw;
				}
			}

			// Listeners are notified only when the row or its history changed.
			if (updated)
			{
				Notify.ResourceUpdated(this, employeeEntity.Id.Value);
			}

			// Collections
			Resource.Employment.UpdateCollection(employee.Employments);
			Resource.Permission.UpdateCollection(employee.Permissions);
			Resource.Registration.UpdateCollection(employee.Registrations);
			Resource.CostCentreRegistration.UpdateCollection(employee.CostCentreRegistrations);
			Resource.PersonnelLedgerRegistration.UpdateCollection(employee.PersonnelLedgerRegistrations);
		}

		/// <summary>
		/// Refuses an end date when any of the employee's employments starts after it, and the
		/// message shows the date.
		/// </summary>
		private void CheckEmploymentAfterDate(DateTime date, int id)
		{
			var test = QueryContext.Entities.Employment.Load(
				o => o.Oid_EmploymentOrNull.EmpId == id & o.From > date).ToList();

			if (test != null && test.Any())
			{
				throw new InvalidValueException("Det finns framtida historiska förändringar efter antällningsperiodens slut\n " +
					date.ToString("yyyy-MM-dd"));
			}
		}

		/// <summary>
		/// Applies the same rule to primary resource memberships under the employee's employments.
		/// </summary>
		private void CheckResourceMembershipAfterDate(DateTime date, int id)
		{
			var test = QueryContext.Entities.ResourceMembership.Load(
				o => o.Oid_ResourceMembershipOrNull.Oid_EmploymentOrNull.EmpId == id & o.IsPrimary == true & o.From > date).ToList();

			if (test != null && test.Any())
			{
				throw new InvalidValueException("Det finns framtida historiska förändringar efter antällningsperiodens slut\n " +
					date.ToString("yyyy-MM-dd"));
			}
		}

		/// <summary>
		/// Refuses a new creation time when account ledger transactions exist before it, and
		/// reports the resource as locked.
		/// </summary>
		private void CheckAccountLedgerBeforeDate(DateTime date, int id)
		{
			var test = QueryContext.Entities.AccountLedger.Load(
				o => o.ResourceMembershipOrNull.Oid_EmploymentOrNull.EmpId == id & o.TransactionTime < date);

			if (test != null && test.Any())
			{
				throw new ResourceLockedException("Det finns transaktioner innan " +
					date.ToString("yyyy-MM-dd"));
			}
		}

		/// <summary>
		/// Reads the details XML, which is a serialized Employee carrying only contact and personal
		/// data. Null text, or text the serializer rejects with InvalidOperationException, yields
		/// two nulls.
		/// </summary>
		public static void DeserializeEmployeeDetails(
			string details, out ContactInformation contactInformation, out PersonalInformation personalInformation)
		{
			Employee employee = null;
			if (details != null)
			{
				try
				{
					var employeeSerializer = new XmlSerializer(typeof(Employee));
					employee = (Employee)employeeSerializer.Deserialize(new StringReader(details));
				}
				catch (InvalidOperationException)
				{
					// Probably an empty XML with no values, just continue
				}
			}
			if (employee != null)
			{
				contactInformation = employee.ContactInformation;
				personalInformation = employee.PersonalInformation;
			}
			else
			{
				contactInformation = null;
				personalInformation = null;
			}
		}

		/// <summary>
		/// Wraps the two parts in an otherwise empty Employee, and the result is the XML text that
		/// DeserializeEmployeeDetails reads back.
		/// </summary>
		public static string SerializeEmployeeDetails(
			ContactInformation contactInformation, PersonalInformation personalInformation)
		{
			var employee = new Employee();
			employee.ContactInformation = contactInformation;
			employee.PersonalInformation = personalInformation;
			using (var stringWriter = new StringWriter())
			{
				var employeeSerializer = new XmlSerializer(
					typeof(Employee));
				employeeSerializer.Serialize(stringWriter, employee);
				return stringWriter.GetStringBuilder().ToString();
			}
		}

		/// <summary>
		/// Returns the 32-byte SHA-256 digest of the password's UTF-8 bytes, or null for null or
		/// empty input, which CreateEntity stores as no password.
		/// </summary>
		public static byte[] GeneratePasswordHash(string password)
		{
			if (string.IsNullOrEmpty(password))
			{
				return null;
			}
			return new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes(password));
		}

		/// <summary>
		/// Runs in a fixed order: guard checks, then records owned by the employee are handed to
		/// the current user, then dependent rows are removed, then the employee row and its image.
		/// The id is copied before Delete so logging and notification still have it.
		/// </summary>
		protected override void DeleteEntity(Employee resourceToDelete, EmployeeOID entityToDelete)
		{
			// Determine if current employee is self, throw exception
			if (entityToDelete.Id.Value == Authorization.CurrentEmployeeId.Value)
			{
				throw new InvalidValueException("Det går inte att ta bort inloggad användare.\r\n Logga in som en annan användare och försök igen.");
			}

			// Without DeleteRelations, an employee still named as attestant blocks deletion. With
			// it, those records are reassigned below instead.
			Authorization.AssertEmployeeRight(entityToDelete.Id.Value, RightsAttribute.Delete);

			if (!Authorization.TryAssertEmployeeRightNoDate(entityToDelete.Id.Value, RightsAttribute.DeleteRelations))
			{
				AssertDependencies(entityToDelete.Id.Value);
			}

			Filter.InternalIdentifier.Set(entityToDelete.Id);

			// Attest ledger, account transaction and project records pointing at the employee are
			// given to the current employee rather than deleted.
			ChangeAttestLedgerOwner(entityToDelete.Id.Value);
			ChangeAccountTransactionOwner(entityToDelete.Id.Value);
			ChangeProjektOwner(entityToDelete.Id.Value);

			// Dependent rows are removed before the employee row itself.
			QueryContext.Entities.Registration.Delete(o => o.EmpId == entityToDelete.Id.Value);
			QueryContext.Entities.CostCentreRegistration.Delete(o => o.EmpId == entityToDelete.Id.Value);
			QueryContext.Entities.PersonnelLedgerRegistration.Delete(o => o.EmpId == entityToDelete.Id.Value);
			Resource.Employment.DeleteCollection();
			QueryContext.Entities.Employee2OURoleAssignment.Delete(o => o.Oid_EmpId == entityToDelete.Id.Value);
			QueryContext.Entities.EmployeeGroupMembership.Delete(o => o.EmpId == entityToDelete.Id.Value);
			QueryContext.Entities.EmployeeExternalId.Delete(o => o.Oid_EmpId == entityToDelete.Id);
			QueryContext.Entities.EmployeeHistory.Delete(o => o.Oid_EmpId == entityToDelete.Id);

			var employeeId = entityToDelete.Id.Value;

			entityToDelete.Delete();

			// The image row is deleted after the employee, using the ImageId still held by the
			// in-memory entity.
			if (entityToDelete.ImageId.HasValue)
			{
				QueryContext.Entities.EmployeeImage.Delete(o => o.Id == entityToDelete.ImageId);
			}

			Resource.EventLog.LogEvent(
				string.Format("Anställd {0} raderad.", resourceToDelete.Name.Format()),
				EventType.Delete,
				employeeId.ToString());

			Notify.ResourceDeleted(this, employeeId);
		}

		/// <summary>
		/// Loads each matching row for update and saves it with the current employee as attestant,
		/// one row at a time.
		/// </summary>
		private void ChangeAttestLedgerOwner(int employeeId)
		{
			var attestLedger = QueryContext.Entities.AttestLedger.LoadForUpdate(o =>
					o.Oid_EmpIdAttestantId == employeeId).ToList();
			foreach (var x in attestLedger)
            {
				x.Oid_EmpIdAttestantId = Authorization.CurrentEmployeeId.Value;
				x.Save();
            }
		}

		private void ChangeAccountTransactionOwner(int employeeId)
		{
			var accountTransaction = QueryContext.Entities.AccountTransaction.LoadForUpdate(o =>
					o.Oid_EmpIdOperatorId == employeeId).ToList();
			foreach (var x in accountTransaction)
			{
				x.Oid_EmpIdOperatorId = Authorization.CurrentEmployeeId.Value;
				x.Save();
			}
		}

		private void ChangeProjektOwner(int employeeId)
		{
			var project = QueryContext.Entities.Project.LoadForUpdate(o =>
					o.Oid_EmpIdOperatorId == employeeId).ToList();
			foreach (var x in project)
			{
				x.Oid_EmpIdOperatorId = Authorization.CurrentEmployeeId.Value;
				x.Save();
			}
		}

		/// <summary>
		/// Counts attest ledger rows naming the employee as attestant, and a count above zero locks
		/// the employee against deletion. A null result is not above zero and passes.
		/// </summary>
		private void AssertDependencies(int employeeId)
		{
			var attestLedgerCount =
				QueryContext.Entities.AttestLedger.Load(v => v.Id.Count(),
					o => o.Oid_EmpIdAttestantId == employeeId,
					null, 1, null,
					d => (int)d[0]).FirstOrNull();

			if (attestLedgerCount > 0)
			{
				throw new ResourceLockedException(Localization.GetText(
					Texts.EmployeeIsAttestantInWorkpass));
			}
		}


		/// <summary>
		/// Chooses employee rows from the most specific context, checked in this order: whole tree,
		/// organizational unit, employee group, group filter, resource membership after an
		/// employment, the filter itself, and otherwise everything. For an organizational unit, it
		/// matches through permission, administration membership or resource membership. The rows
		/// and the related queries from the view filter go onto an EmployeeEntityQuery.
		/// </summary>
		public override EntityQuery GetQuery()
		{
			var employeeGroupFilter = QueryContext.ViewFilter.GetFilter(Resource.EmployeeGroup);
			// INCLUDE ALWAYS!! otherwise breaks backwards compability for other services.
			var include = new Include<EmployeeOID.Operands>(i =>
				i.EmployeeHistoryOrNullByOid_EmpId & i.EmployeeExternalIdOrNullByOid_EmpId & i.EmployeeExternalIdOrNullByOid_EmpId.ExternalSystemOrNull);
			// Details and password columns are left out by default; details=true brings details
			// back, while password stays excluded.
			var exclude = new Exclude<EmployeeOID.Operands>(x => x.Details | x.Password);
			// Event logging is turned on when writeToEventLog=true appears in either the query
			// context or the filter parameters.
			var query = new EmployeeEntityQuery
			{
				IsMessageQuery = Filter.Parameters != null && Filter.Parameters.ContainsKey("isMessageQuery") &&
					Filter.Parameters["isMessageQuery"] == "true",
				LogViewEvent = QueryContext.Parameters.ContainsKey("writeToEventLog") &&
					QueryContext.Parameters["writeToEventLog"] == "true"
			};

			if (Filter.Parameters != null && Filter.Parameters.ContainsKey("writeToEventLog") &&
				Filter.Parameters["writeToEventLog"] == "true")
			{
				query.LogViewEvent = true;
			}

			if (Filter.HasParameters)
			{
				if (Filter.Parameters.Any(o => o.Key == "details" && o.Value == "true"))
				{
					exclude = new Exclude<EmployeeOID.Operands>(x => x.Password);
				}
				if (Filter.Parameters.Any(o => o.Key == "getreportall" && o.Value == "true"))
				{
					Authorization.TryAssertGlobalRightDuring(RightsAttribute.GetReportAll, QueryContext.ViewPeriod);
				}
			}

			// Loading every employee preloads all rights before the per-employee rights checks in
			// the result loop.
			if (ResourceContext.IsFullOrganizationalUnitTreeQuery)
			{
				QueryContext.Authorization.PreloadAllRights();
				query.Query = QueryContext.Entities.EmployeeOID.Load(include: include, exclude: exclude);
			}
			else if (ResourceContext.OrganizationalUnitId != null)
			{
				if (QueryContext.ViewFilter.PreviousIs(Resource.Permission))
				{
					query.Query = QueryContext.Entities.EmployeeOID.Load(o =>
						o.Employee2OURoleAssignmentOrNullByOid_EmpId.Oid_OUId ==
						ResourceContext.OrganizationalUnitId.Value,
						include: include, exclude: exclude);
				}
				else if (QueryContext.ViewFilter.PreviousIs(Resource.AdministrationMembership))
				{
					query.Query = QueryContext.Entities.EmployeeOID.Load(o =>
						o.OUAdministrationMembershipOrNullByOid_EmpId.PartiallyValidDuring(QueryContext.ViewPeriod) &
						o.OUAdministrationMembershipOrNullByOid_EmpId.Oid_OUId == ResourceContext.OrganizationalUnitId &
						o.OUAdministrationMembershipOrNullByOid_EmpId.PartiallyValidDuring(QueryContext.ViewPeriod),
						include: include, exclude: exclude);
				}
				else
				{
					query.Query = QueryContext.Entities.EmployeeOID.Load(o => o.EmploymentOIDOrNullByEmpId.ResourceMembershipOIDOrNullByOid_EmploymentId.
						ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId ==
							ResourceContext.OrganizationalUnitId.Value, include);
				}
			}
			else if (ResourceContext.EmployeeGroupId != null)
			{
				query.Query = QueryContext.Entities.EmployeeOID.Load(o =>
					o.EmployeeGroupMembershipOrNullByEmpId.EmpGroupId ==
					ResourceContext.EmployeeGroupId.Value,
					include: include, exclude: exclude);
			}
			else if (employeeGroupFilter.HasValue)
			{
				query.Query = QueryContext.Entities.EmployeeOID.Load(o =>
					o.EmployeeGroupMembershipOrNullByEmpId.EmpGroupId ==
						employeeGroupFilter.Id.Value, include: include, exclude: exclude);
			}
			else if (QueryContext.ViewFilter.PreviousIs(Resource.Employment) && ResourceContext.ResourceMembershipId != null)
			{
				query.Query = QueryContext.Entities.EmployeeOID.Load(
					o => o.EmploymentOIDOrNullByEmpId.ResourceMembershipOIDOrNullByOid_EmploymentId.
						Id == ResourceContext.ResourceMembershipId.Value, include: include, exclude: exclude);
			}
			else if (Filter.HasValue)
			{
				// The filter decides the rows, and columns are excluded only when many results are
				// expected; a single lookup passes no exclusion.
				query.Query = QueryContext.Entities.EmployeeOID.Load(o => Filter.Apply(o), include: include,
					exclude: Filter.ExpectManyResults ? exclude : null);
				// When the filter asks for the current employee, the logged-in employee id is
				// assigned as the internal identifier.
				if (Filter.UseCurrentEmployee.HasValue && Filter.UseCurrentEmployee.Value)
				{
					Filter.InternalIdentifier.TryAssign(Authorization.CurrentEmployeeId);
				}
			}
			else
			{
				QueryContext.Authorization.PreloadAllRights();
				query.Query = QueryContext.Entities.EmployeeOID.Load(include: include, exclude: exclude);
			}

			// Each related query may be null when the view does not include that resource, and
			// EmployeeEntityQuery checks for null before using it.
			query.EmploymentQuery = QueryContext.ViewFilter.TryGetQuery(Resource.Employment);
			query.PermissionQuery = QueryContext.ViewFilter.TryGetQuery(Resource.Permission);
			query.EmployeeGroupQuery = QueryContext.ViewFilter.TryGetQuery(Resource.EmployeeGroup);
			query.EmployeeImageQuery = QueryContext.ViewFilter.TryGetQuery(Resource.EmployeeImage);
			query.CostCenterRegistrationQuery = QueryContext.ViewFilter.TryGetQuery(Resource.CostCentreRegistration);
			query.PersonnelLedgerRegistrationQuery = QueryContext.ViewFilter.TryGetQuery(Resource.PersonnelLedgerRegistration);
			query.RegistrationQuery = QueryContext.ViewFilter.TryGetQuery(Resource.Registration);
			return query;
		}
	}
}
