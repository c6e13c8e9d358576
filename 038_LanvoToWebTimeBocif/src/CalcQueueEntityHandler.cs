/*
 * Turns stored calculation queue entries into CalcQueue resources. GetQuery first checks the
 * Kalkylkön right. It then fixes an optional employment id and builds a lazy entity query sorted
 * by From. The nested CalcQueueEntityQuery walks that query and yields entity and resource pairs,
 * marking each unexpired entry expired when an employment filter is in use.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;
using PRITANEX.Collections;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
	public class CalcQueueEntityHandler : ManagedEntityHandler<LanvoTo.Entities.CalcQueue,LanvoTo.WebTime.Bocif.CalcQueue, ResourceFilter>
	{
		public CalcQueueEntityHandler()
		{
			// LoadById returns the first entry with that id, or null when none matches.
			Loader = new EntityLoader() { LoadById = id => QueryContext.Entities.CalcQueue.Load(o => o.Id == id).FirstOrNull() };
			GetIdentifiers = resource => resource.Id;
		}


		public override EntityQuery GetQuery()
		{
			// Stays null unless the employment comes from the resource context.
			TableLock? tableLock = null;
			if (!Authorization.TryAssertGlobalRight(Rights.Kalkylkön))
			{
				return EmptyQuery;
			}
			var query = new CalcQueueEntityQuery();
			// An employment from the resource context wins over an employmentid filter parameter.
			if (ResourceContext.EmploymentId != null)
			{
				tableLock = TableLock.Entity;
				query.EmploymentId = ResourceContext.EmploymentId.Value;
			}
			else if(Filter.HasParameters && Filter.Parameters.ContainsKey("employmentid"))
			{
				// int.Parse throws on a value that is not a whole number.
				query.EmploymentId = int.Parse(Filter.Parameters["employmentid"]);
			}
			// EmploymentId must already be set here, since the condition reads it. Entries must
			// overlap the view period and are sorted by From ascending.
			query.Query = QueryContext.Entities.CalcQueue.Load(o => o.PartiallyValidDuring(QueryContext.ViewPeriod)
							& (query.EmploymentId.HasValue ? o.Oid_EmploymentId == query.EmploymentId.Value : null),
							tableLock, s => s.From.Ascending());

			return query;
		}

		public class CalcQueueEntityQuery : EntityHandler<LanvoTo.Entities.CalcQueue, LanvoTo.WebTime.Bocif.CalcQueue, ResourceFilter>.EntityQuery
		{
			public IEnumerable<LanvoTo.Entities.CalcQueue> Query { get; set; }
			public int? EmploymentId;

			protected override IEnumerable<KeyValuePair<LanvoTo.Entities.CalcQueue, LanvoTo.WebTime.Bocif.CalcQueue>> GetResultsInternal()
			{
				foreach (LanvoTo.Entities.CalcQueue entity in Query)
				{
					//if employment filter supented then old calcqueues should be marked for delete.
					if (EmploymentId != null && entity.ExpireAt > DateTime.Now)
					{
						// Reading entries with an employment filter marks each not yet expired
						// entry as expired and saves it; already expired entries are left as they are.
						entity.ExpireAt = DateTime.Now.AddHours(-1);
						entity.Save();
					}

					// ExpiresAt is read after the possible update above, so it shows the new
					// value. A missing From becomes DateTime.MinValue and a missing To becomes
					// DateTime.MaxValue.
					LanvoTo.WebTime.Bocif.CalcQueue resource = new LanvoTo.WebTime.Bocif.CalcQueue()
					{
						Id = new Identifier[] { new Identifier() { Value = entity.Id.Value.ToString() } },
						EmploymentId = new Identifier[] { new Identifier() { Value = entity.Oid_EmploymentId.ToString() } },
						From = entity.From.HasValue ? entity.From.Value : DateTime.MinValue,
						To = entity.To.HasValue ? entity.To.Value : DateTime.MaxValue,
						ExpiresAt = entity.ExpireAt
					};

					yield return new KeyValuePair<LanvoTo.Entities.CalcQueue, LanvoTo.WebTime.Bocif.CalcQueue>(entity, resource);
				}
			}
		}
	}
}
