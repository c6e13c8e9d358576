using PRITANEX.Localization;
using PRITANEX.Shared;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Orm.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using LanvoTo.Helpers;
using LanvoTo.Import;
using LanvoTo.Payroll;
using LanvoTo.Queries;
using LanvoTo.Transformations;
using EmployeeAbsenceEntity = LanvoTo.Entities.Absence;
using EmployeeAbsenceResource = LanvoTo.WebTime.Bocif.Absence;
using EmployeeAbsenceIdentifierResourceFilter = LanvoTo.WebTime.Bocif.AbsenceIdentifierResourceFilter;
using AssignmentEntity = LanvoTo.Entities.Assignment;
using AssignmentResource = LanvoTo.WebTime.Bocif.Assignment;
using CalculationEntity = LanvoTo.Entities.Calculation;
using CalculationResource = LanvoTo.WebTime.Bocif.Calculation;
using BalanceTypeGroupEntity = LanvoTo.Entities.BalanceTypeGroup;
using BalanceTypeGroupResource = LanvoTo.WebTime.Bocif.BalanceTypeGroup;
using ReportEntity = LanvoTo.Entities.Report;
using ReportResource = LanvoTo.WebTime.Bocif.Report;
using DayValueTypeEntity = LanvoTo.Entities.DayValueType;
using DayValueTypeResource = LanvoTo.WebTime.Bocif.DayValueType;
using DayValueTypeGroupEntity = LanvoTo.Entities.DayValueTypeGroup;
using DayValueTypeGroupResource = LanvoTo.WebTime.Bocif.DayValueTypeGroup;
using EmployeeEntity = LanvoTo.Entities.Employee;
using EmployeeResource = LanvoTo.WebTime.Bocif.Employee;
using EmployeeBalanceEntity = LanvoTo.Entities.EmployeeBalance;
using EmployeeBalanceResource = LanvoTo.WebTime.Bocif.EmployeeBalance;
using EmployeeBalanceRemainingEntity = LanvoTo.Entities.EmployeeBalanceRemaining;
using EmployeeBalanceRemainingResource = LanvoTo.WebTime.Bocif.EmployeeBalanceRemaining;
using EmployeeBalanceWithHistoryResource = LanvoTo.WebTime.Bocif.EmployeeBalanceWithHistory;
using EmployeeBalanceWithHistoryEntity = LanvoTo.Entities.EmployeeBalanceWithHistory;
using EmployeeGroupEntity = LanvoTo.Entities.EmployeeGroup;
using EmployeeGroupResource = LanvoTo.WebTime.Bocif.EmployeeGroup;
using EmployeeGroupStructureEntity = LanvoTo.Entities.EmployeeGroupStructure;
using EmployeeGroupStructureResource = LanvoTo.WebTime.Bocif.EmployeeGroupStructure;
using LimitationTimeSpan = LanvoTo.WebTime.Bocif.LimitationTimeSpan;
using EmployeePeriodSummaryEntity = LanvoTo.Entities.EmployeePeriodSummary;
using EmployeePeriodSummaryResource = LanvoTo.WebTime.Bocif.EmployeePeriodSummary;
using EmployeeScheduleDayEntity = LanvoTo.Entities.EmployeeScheduleDay;
using EmployeeScheduleDayResource = LanvoTo.WebTime.Bocif.EmployeeScheduleDay;
using EmployeeScheduleTransferEntity = LanvoTo.Entities.EmployeeScheduleTransfer;
using EmployeeScheduleTransferResource = LanvoTo.WebTime.Bocif.EmployeeScheduleTransfer;
using ExceptionEntity = LanvoTo.Entities.Exception;
using ExceptionResource = LanvoTo.WebTime.Bocif.Exception;
using ExceptionGroupEntity = LanvoTo.Entities.ExceptionGroup;
using ExceptionGroupResource = LanvoTo.WebTime.Bocif.ExceptionGroup;
using ExceptionGroupSubstituteEntity = LanvoTo.Entities.ExceptionGroupSubstitute;
using ExceptionGroupSubstituteResource = LanvoTo.WebTime.Bocif.ExceptionGroupSubstitute;
using HolidayEntity = LanvoTo.Entities.Holiday;
using HolidayResource = LanvoTo.WebTime.Bocif.Holiday;
using IntervalEntity = LanvoTo.Entities.Interval;
using IntervalResource = LanvoTo.WebTime.Bocif.Interval;
using IntervalSubTypeEntity = LanvoTo.Entities.IntervalSubType;
using IntervalSubTypeResource = LanvoTo.WebTime.Bocif.IntervalSubType;
using LocalEmployeeEntity = LanvoTo.Entities.LocalEmployee;
using LocalEmployeeResource = LanvoTo.WebTime.Bocif.LocalEmployee;
using LockPeriodEntity = LanvoTo.Entities.LockPeriod;
using LockPeriodResource = LanvoTo.WebTime.Bocif.LockPeriod;
using OrganizationEntity = LanvoTo.Entities.Organization;
using OrganizationResource = LanvoTo.WebTime.Bocif.Organization;
using OrganizationPeriodEntity = LanvoTo.Entities.OrganizationPeriod;
using OrganizationPeriodResource = LanvoTo.WebTime.Bocif.OrganizationPeriod;
using PayrollTypeEntity = LanvoTo.Entities.PayrollType;
using PayrollTypeResource = LanvoTo.WebTime.Bocif.PayrollType;
using QueryContext = LanvoTo.Queries.QueryContext;
using RuleEntity = LanvoTo.Entities.Rule;
using RuleResource = LanvoTo.WebTime.Bocif.Rule;
using RuleBalanceTypeNorm = LanvoTo.Entities.RuleBalanceTypeNorm;
using RuleTypeEntity = LanvoTo.Entities.RuleType;
using RuleTypeResource = LanvoTo.WebTime.Bocif.RuleType;
using ItemCalculationEntity = LanvoTo.Entities.ItemCalculation;
using ItemCalculationResource = LanvoTo.WebTime.Bocif.ItemCalculation;
using SubstitutionEntity = LanvoTo.Entities.Substitution;
using SubstitutionResource = LanvoTo.WebTime.Bocif.Substitution;
using SystemEntity = LanvoTo.Entities.System;
using SystemResource = LanvoTo.WebTime.Bocif.System;
using TransferEntity = LanvoTo.Entities.Transfer;
using TransferResource = LanvoTo.WebTime.Bocif.Transfer;
using TimePlanEntity = LanvoTo.Entities.TimePlan;
using TimePlanResource = LanvoTo.WebTime.Bocif.TimePlan;
using TimePlanEmployeeEntity = LanvoTo.Entities.TimePlanEmployee;
using TimePlanEmployeeResource = LanvoTo.WebTime.Bocif.TimePlanEmployee;
using TimePlanIntervalEntity = LanvoTo.Entities.TimePlanInterval;
using TimePlanIntervalResource = LanvoTo.WebTime.Bocif.TimePlanInterval;
using PayrollSummaryEntity = LanvoTo.Entities.PayrollSummary;
using PayrollSummaryResource = LanvoTo.WebTime.Bocif.PayrollSummary;
using WorkflowEntity = LanvoTo.Entities.Workflow;
using WorkflowResource = LanvoTo.WebTime.Bocif.Workflow;
using WorkflowDefinitionEntity = LanvoTo.Entities.WorkflowDefinition;
using WorkflowDefinitionResource = LanvoTo.WebTime.Bocif.WorkflowDefinition;
using WorkflowStepEntity = LanvoTo.Entities.WorkflowStep;
using WorkflowStepResource = LanvoTo.WebTime.Bocif.WorkflowStep;
using WorkflowTypeEntity = LanvoTo.Entities.WorkflowType;
using WorkflowTypeResource = LanvoTo.WebTime.Bocif.WorkflowType;
using EmployeeTaskAssignmentEntity = LanvoTo.Entities.EmployeeTaskAssignment;
using EmployeeTaskAssignmentResource = LanvoTo.WebTime.Bocif.EmployeeTaskAssignment;
using EmployeeTaskEntity = LanvoTo.Entities.EmployeeTask;
using EmployeeTaskResource = LanvoTo.WebTime.Bocif.EmployeeTask;
using TaskAssignableEmployeeEntity = LanvoTo.Entities.TaskAssignableEmployee;
using TaskAssignableEmployeeResource = LanvoTo.WebTime.Bocif.TaskAssignableEmployee;
using PRITANEX.Collections;
using LanvoTo.Entities.Extensions;
using ItemCalculation = LanvoTo.WebTime.Bocif.ItemCalculation;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Handler for the typed intervals of a time plan. TimePlanEntityHandler creates them through
	/// this handler when it saves a plan.
	/// </summary>
	public class TimePlanIntervalEntityHandler : ManagedEntityHandler<TimePlanIntervalEntity, TimePlanIntervalResource, IdentifierResourceFilter>
	{
		public TimePlanIntervalEntityHandler()
		{
			Loader = new EntityLoader
			{
				LoadById = id => QueryContext.Entities.TimePlanInterval.Load(o => o.Id == id).FirstOrNull()
			};
		}

		/// <summary>
		/// Intervals are filtered only by Start within the view period, not by plan. An interval of
		/// a listed plan that starts outside the period is not returned.
		/// </summary>
		public override EntityQuery GetQuery() => new TimePlanIntervalEntityQuery
		{
			Query = QueryContext.Entities.TimePlanInterval.Load(o => o.Start.InDateTimeRange(QueryContext.ViewPeriod)),
			ScheduleIntervalTypesEntityQuery = QueryContext.ViewFilter.TryGetQuery<IntervalSubTypeEntity, ScheduleIntervalType, IdentifierResourceFilter>(Resource.ScheduleIntervalType)
		};

		/// <summary>
		/// Query result for intervals. The type query comes from the view filter and may be null.
		/// </summary>
		public class TimePlanIntervalEntityQuery : EntityQuery
		{
			public IEnumerable<TimePlanIntervalEntity> Query { get; set; }
			public EntityHandler<IntervalSubTypeEntity, ScheduleIntervalType, IdentifierResourceFilter>.EntityQuery ScheduleIntervalTypesEntityQuery { get; set; }

			protected override IEnumerable<KeyValuePair<TimePlanIntervalEntity, TimePlanInterval>> GetResultsInternal()
			{
				var results = Query.ToList();
				// Types are indexed by Id. Type stays null when the view filter does not request
				// types or the interval's type is not among them.
				var scheduleIntervalTypes = ScheduleIntervalTypesEntityQuery.GetIndexedDistinctResultsOrNull(i => i.Id);

				foreach (var result in results)
				{
					var resource = new TimePlanInterval
					{
						Id = result.Id.ToIdentifierArray(),
						Start = result.Start,
						End = result.End,
						StartSpecified = true,
						EndSpecified = true,
						Type = scheduleIntervalTypes.GetValueOrNull(result.IntervalSubTypeId),
					};

					yield return new KeyValuePair<TimePlanIntervalEntity, TimePlanInterval>(result, resource);
				}
			}

		}

		/// <summary>
		/// Needs a Type with an Id. TimePlan is not checked here and must be set by the caller, as
		/// TimePlanEntityHandler does before each Create.
		/// </summary>
		protected override TimePlanIntervalEntity CreateEntity(TimePlanIntervalResource resource)
		{
			// The null-conditional covers both a missing Type and a Type without an Id, and
			// reports either as "Type Id".
			if (resource.Type?.Id == null)
				throw ValueMissingException.ForResource<TimePlanIntervalResource>("Type Id");

			var entity = QueryContext.Entities.TimePlanInterval.New();
			entity.IntervalSubTypeId = resource.Type.Id.ToInternalId().Value;
			entity.Start = resource.Start;
			entity.End = resource.End;
			// The plan id comes from the TimePlan reference the caller put on the resource.
			entity.TimePlanId = resource.TimePlan.Id.ToInternalId().Value;

			// No notification is sent for the interval itself; only the plan handler calls Notify.
			entity.Save();

			return entity;
		}


		/// <summary>
		/// Deletes this single row and sends no notification. TimePlanEntityHandler removes a
		/// plan's intervals in bulk by TimePlanId rather than through this method.
		/// </summary>
		protected override void DeleteEntity(TimePlanIntervalResource resourceToDelete, TimePlanIntervalEntity entityToDelete)
		{
			entityToDelete.Delete();
		}
	}
}
