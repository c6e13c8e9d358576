/*
 * Maps manual account transaction resources to stored account transaction entities, always scoped
 * to the resource membership in the current context. Create, update and delete resolve whether the
 * account is privileged, check the matching salary right at the transaction time, then save, log
 * an event, notify the membership, record the changed date and invalidate the work pass
 * calculation for that instant. The query picks transactions by membership, employment, employee
 * or organizational unit within the view period. It drops rows the caller may not read and turns
 * each remaining row into a unit or time transaction. The extension methods pull the amount and
 * account out of either resource subtype.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using Employee = LanvoTo.WebTime.Bocif.Employee;

namespace LanvoTo.WebTime.Bocif
{
	public class ManualAccountTransactionEntityHandler: ManagedEntityHandler<LanvoTo.Entities.AccountTransaction, AccountTransaction, ResourceFilter>
	{
		public ManualAccountTransactionEntityHandler()
		{
			// An existing entity is matched by transaction time within the current membership, so
			// each membership holds at most one matchable transaction per instant. Without a
			// membership no match is attempted and null is returned.
			Loader = new EntityLoader
			{
				LoadByOther = (r) => ResourceContext.ResourceMembershipId.HasValue
					? QueryContext.Entities.AccountTransaction.Load(
						o => o.TransactionTime == r.TransactionTime & o.ResourceMembershipId == ResourceContext.ResourceMembershipId)
					.FirstOrNull()
					: null
			};
		}

		protected override IEnumerable<string> GetCacheKeys(AccountTransaction resource)
		{
			if(ResourceContext.ResourceMembershipId.HasValue)
			{
				// The key pairs time and membership the same way LoadByOther matches them; for
				// membership 42 it is the time text followed by "#42".
				yield return CacheKey("Time+Resource", resource.TransactionTime + "#" + ResourceContext.ResourceMembershipId.Value);
			}
		}

		private bool IsAccountPrivileged(Int32 accountId)
		{
			// Only the IsPrivileged column of at most one row is loaded. An unknown account yields
			// null, which GetValueOrDefault turns into false, so it is treated as non-privileged.
			return QueryContext.Entities.Account.Load<bool?>(v => v.IsPrivileged, o => o.Id == accountId, null, 1, null, d => (bool)d[0], null)
				.FirstOrNull()
				.GetValueOrDefault();
		}

		protected override LanvoTo.Entities.AccountTransaction CreateEntity(AccountTransaction resource)
		{
			var entity = QueryContext.Entities.AccountTransaction.New();
			// This check runs before any field is set or anything is saved, so a missing
			// membership leaves nothing persisted.
			if(!ResourceContext.ResourceMembershipId.HasValue)
			{
				throw ValueMissingException.ForResource<AccountTransaction>("ResourceMembership");
			}
			// The account is created or updated first because its id is needed both here and for
			// the privilege check below.
			entity.AccountId = Resource.Account.CreateOrUpdate(resource.GetAccount());
			entity.ResourceMembershipId = ResourceContext.ResourceMembershipId.Value;
			entity.TransactionTime = resource.TransactionTime;
			entity.AccountDate = DateTime.Now;
			// Unit amounts are stored as they are; time amounts are stored as whole seconds, so
			// 1h30m becomes 5400.
			entity.Amount = AccountTransactionExtensions.GetIntegerAmount(resource);
			// With no current employee the operator is stored as -1, which GetTransactionOperator
			// shows as "n/a" unless an employee with that id is found.
			entity.Oid_EmpIdOperatorId = Authorization.CurrentEmployeeId.HasValue ? Authorization.CurrentEmployeeId.Value : -1;
			// The privilege is read from the resolved account id, so the privileged or ordinary
			// right is chosen per account rather than per caller.
			if(IsAccountPrivileged(entity.AccountId))
			{
				Authorization.AssertResourceMembershipRightAt(entity.ResourceMembershipId, RightsAttribute.CreateManipulatePrivilegedSalary, entity.TransactionTime);
			}
			else
			{
				Authorization.AssertResourceMembershipRightAt(entity.ResourceMembershipId, RightsAttribute.CreateManipulateSalary, entity.TransactionTime);
			}
			// After saving, the single instant TransactionTime..TransactionTime is reported as
			// changed and its work pass period is invalidated with the Throw policy.
			entity.Save();
			Resource.EventLog.LogEvent(string.Format("Manuell transaktion {0} skapad.", entity.TransactionTime.ToString("yyyy-MM-dd HH:mm")), EventType.Created, null, null, entity.ResourceMembershipId.ToString());
			Notify.SubResourceUpdated(Resource.ResourceMembership, ResourceContext.ResourceMembershipId.Value, this, new ViewPeriod(entity.TransactionTime, entity.TransactionTime));
			QueryContext.ChangedDates.Add(entity.TransactionTime);
			WorkpassCalculator.InvalidatePeriodForResourceMembership(ResourceContext.ResourceMembershipId.Value, new ViewPeriod(entity.TransactionTime, entity.TransactionTime), InvalidWorkpassPolicy.Throw);
			return entity;
		}

		protected override void UpdateEntity(AccountTransaction resource, LanvoTo.Entities.AccountTransaction entity)
		{
			// A null account keeps the stored account. Transaction time and membership are never
			// changed by an update.
			if(resource.GetAccount() != null)
			{
				var aoid = Resource.Account.CreateOrUpdate(resource.GetAccount());
				// Fields are assigned only when they differ, so IsDirty stays false when the
				// resource matches the entity.
				if(entity.AccountId != aoid)
				{
					entity.AccountId = aoid;
				}
			}
			if(AccountTransactionExtensions.GetIntegerAmount(resource) != entity.Amount)
			{
				entity.Amount = AccountTransactionExtensions.GetIntegerAmount(resource);
			}
			// When nothing changed, no right is checked and nothing is saved, logged or
			// invalidated. When something changed, the privilege is taken from the new account.
			if(entity.IsDirty())
			{
				if(IsAccountPrivileged(entity.AccountId))
				{
					Authorization.AssertResourceMembershipRightAt(entity.ResourceMembershipId, RightsAttribute.UpdateManipulatePrivilegedSalary, entity.TransactionTime);
				}
				else
				{
					Authorization.AssertResourceMembershipRightAt(entity.ResourceMembershipId, RightsAttribute.UpdateManipulateSalary, entity.TransactionTime);				
				}
				entity.Save();
				Resource.EventLog.LogEvent(string.Format("Manuell transaktion {0} updaterad.", entity.TransactionTime.ToString("yyyy-MM-dd HH:mm")), EventType.Updated, null, null, entity.ResourceMembershipId.ToString());
				Notify.SubResourceUpdated(Resource.ResourceMembership, ResourceContext.ResourceMembershipId.Value, this, new ViewPeriod(entity.TransactionTime, entity.TransactionTime));
				QueryContext.ChangedDates.Add(entity.TransactionTime);
				WorkpassCalculator.InvalidatePeriodForResourceMembership(ResourceContext.ResourceMembershipId.Value, new ViewPeriod(entity.TransactionTime, entity.TransactionTime), InvalidWorkpassPolicy.Throw);
			}
		}

		protected override void DeleteEntity(AccountTransaction resourceToDelete, LanvoTo.Entities.AccountTransaction entityToDelete)
		{
			// Deletion checks the privilege of the account stored on the entity, not of the
			// account in the incoming resource.
			if(IsAccountPrivileged(entityToDelete.AccountId))
			{
				Authorization.AssertResourceMembershipRightAt(entityToDelete.ResourceMembershipId, RightsAttribute.DeleteManipulatePrivilegedSalary, entityToDelete.TransactionTime);
			}
			else
			{
				Authorization.AssertResourceMembershipRightAt(entityToDelete.ResourceMembershipId, RightsAttribute.DeleteManipulateSalary, entityToDelete.TransactionTime);
			}
			entityToDelete.Delete();
			Resource.EventLog.LogEvent(string.Format("Manuell transaktion {0} raderad.", entityToDelete.TransactionTime.ToString("yyyy-MM-dd HH:mm")), EventType.Created, null, null, entityToDelete.ResourceMembershipId.ToString());
			Notify.SubResourceUpdated(Resource.ResourceMembership, ResourceContext.ResourceMembershipId.Value, this, new ViewPeriod(entityToDelete.TransactionTime, entityToDelete.TransactionTime));
			QueryContext.ChangedDates.Add(entityToDelete.TransactionTime);
			WorkpassCalculator.InvalidatePeriodForResourceMembership(ResourceContext.ResourceMembershipId.Value, new ViewPeriod(entityToDelete.TransactionTime, entityToDelete.TransactionTime), InvalidWorkpassPolicy.Throw);
		}

		public override EntityQuery GetQuery()
		{
			var q = new ManualAccountTransactionEntityQuery();
			// Account and its group are loaded eagerly because result mapping reads
			// Account.IsPrivileged, Unit, Name and AccountGroup.Name for every row.
			var include = new Include<LanvoTo.Entities.AccountTransaction.Operands>(i => i.Account & i.Account.AccountGroup);
			// The first context id present wins, in the order membership, employment, employee,
			// organizational unit. Each branch limits results to the view period and sorts them by
			// ascending time. With none of these ids set, NotSupportedException is thrown.
			if(ResourceContext.ResourceMembershipId.HasValue)
			{
				q.Query = QueryContext.Entities.AccountTransaction.Load(o => o.ResourceMembershipId == ResourceContext.ResourceMembershipId.Value &
					o.TransactionTime.InDateTimeRange(QueryContext.ViewPeriod),
					s => s.TransactionTime.Ascending(),
					include);
			}
			else if(ResourceContext.EmploymentId.HasValue)
			{
				q.Query = QueryContext.Entities.AccountTransaction.Load(o => o.ResourceMembershipOrNull.Oid_EmploymentId == ResourceContext.EmploymentId.Value &
					o.TransactionTime.InDateTimeRange(QueryContext.ViewPeriod),
					s => s.TransactionTime.Ascending(),
					include);
			}
			else if(ResourceContext.EmployeeId.HasValue)
			{
				q.Query = QueryContext.Entities.AccountTransaction.Load(o => o.ResourceMembership.Oid_Employment.EmpId == ResourceContext.EmployeeId.Value &
					o.TransactionTime.InDateTimeRange(QueryContext.ViewPeriod),
					s => s.TransactionTime.Ascending(),
					include);
			}
			else if(ResourceContext.OrganizationalUnitId.HasValue)
			{
				q.Query = QueryContext.Entities.AccountTransaction.Load(o => o.ResourceMembership.ResourceMembershipOrNullByOid_ResourceMembershipId.Oid_OUId == ResourceContext.OrganizationalUnitId.Value &
					o.TransactionTime.InDateTimeRange(QueryContext.ViewPeriod),
					s => s.TransactionTime.Ascending(),
					include);
			}
			else
			{
				throw new NotSupportedException();
			}
			// This may be null when the view filter provides no employee query; operator names
			// then show as "n/a".
			q.EmployeeQuery = QueryContext.ViewFilter.TryGetQuery<LanvoTo.Entities.EmployeeOID, Employee, EmployeeIdentifierResourceFilter>(Resource.Employee);
			return q;
		}

		public class ManualAccountTransactionEntityQuery : EntityQuery
		{
			/// <summary>
			/// Filled at the start of GetResultsInternal and keyed by employee id, for use by
			/// GetTransactionOperator during enumeration.
			/// </summary>
			private IDictionary<int?, Employee> _employees;

			public IEnumerable<LanvoTo.Entities.AccountTransaction> Query { get; set; }
			public EntityHandler<LanvoTo.Entities.EmployeeOID, Employee, EmployeeIdentifierResourceFilter>.EntityQuery EmployeeQuery { get; set; }

			protected override IEnumerable<KeyValuePair<LanvoTo.Entities.AccountTransaction, AccountTransaction>> GetResultsInternal()
			{
				_employees = EmployeeQuery == null ? null : EmployeeQuery.GetIndexedDistinctResults(i => (int?)i.Id);
				// Rows the caller has no read right for are left out silently instead of causing a
				// failure.
				return Query.Where(m => Authorization.TryAssertResourceMembershipRightAt(m.ResourceMembershipId,
					m.Account.IsPrivileged ? RightsAttribute.ReadManipulatePrivilegedSalary : RightsAttribute.ReadManipulateSalary, m.TransactionTime))
					.Select(n =>
					{
						var record = n;

						AccountTransaction transaction;
						// Unit accounts keep the raw integer amount. Other accounts treat the
						// amount as seconds and render it as an XML duration, so 5400 becomes
						// PT1H30M. Minute accounts get Interval resolution and all others get
						// Hour.
						if(n.Account.Unit == AccountUnit.Units)
						{
							transaction = new UnitAccountTransaction
							{
								Account = new UnitAccount { Id = n.Account.Id.ToIdentifierArray(), Name = n.Account.Name, Group = n.Account.AccountGroup.Name },
								Amount = n.Amount,
								IsManual = true,
								IsManualSpecified = true,
								TransactionTime = n.TransactionTime,
								OperatorEmployee = GetTransactionOperator(n.Oid_EmpIdOperatorId)
							};
						}
						else
						{
							var tat = new TimeAccountTransaction
							{
								Account = new TimeAccount { Id = n.Account.Id.ToIdentifierArray(), Name = n.Account.Name, Group = n.Account.AccountGroup.Name, ResolutionSpecified = true, Resolution = n.Account.Unit == LanvoTo.Entities.AccountUnit.Minute ? TimeAccountResolution.Interval : TimeAccountResolution.Hour },
								Amount = XmlConvert.ToString(TimeSpan.FromSeconds(n.Amount)),
								IsManual = true,
								IsManualSpecified = true,
								TransactionTime = n.TransactionTime,
								OperatorEmployee = GetTransactionOperator(n.Oid_EmpIdOperatorId)
							};
							transaction = tat;
						}

						return QueryResult(record, transaction);
					});
			}

			/// <summary>
			/// Id 1 always shows as SysAdmin. A found employee shows as the formatted name followed
			/// by the id in parentheses, for example "Name(17)". A missing lookup or unknown id
			/// shows as "n/a".
			/// </summary>
			private string GetTransactionOperator(Int32 id)
			{
				// SysAdmin
				if(id == 1)
				{
					return "SysAdmin";
				}

				if(_employees == null)
				{
					return "n/a";
				}

				var employee = _employees.GetValueOrNull(id);
				return employee == null ? "n/a" : employee.Name.Format() + "(" + id + ")";
			}
		}
	}
	
	/// <summary>
	/// Both methods dispatch on the concrete resource subtype and throw ArgumentException with
	/// localized text for any other subtype. Because of this, CreateEntity and UpdateEntity fail on
	/// such input before anything is saved.
	/// </summary>
	public static class AccountTransactionExtensions
	{
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "False alarm")]
		public static int GetIntegerAmount(this AccountTransaction transaction)
		{
			if(transaction is UnitAccountTransaction)
			{
				return ((UnitAccountTransaction)transaction).Amount;
			}
			if(transaction is TimeAccountTransaction)
			{
				// The int cast truncates fractional seconds toward zero, so 90.7 seconds is stored
				// as 90.
				return (int)((TimeAccountTransaction)transaction).AmountTS.TotalSeconds;
			}
			throw new ArgumentException(Localization.GetText(Texts.UnknownAccountTransactionType));
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "False alarm")]
		public static Account GetAccount(this AccountTransaction transaction)
		{
			if(transaction is UnitAccountTransaction)
			{
				return ((UnitAccountTransaction)transaction).Account;
			}
			if(transaction is TimeAccountTransaction)
			{
				return ((TimeAccountTransaction)transaction).Account;
			}
			throw new ArgumentException(Localization.GetText(Texts.UnknownAccountTransactionType));
		}
	}
}
