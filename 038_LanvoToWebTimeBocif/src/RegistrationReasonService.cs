/*
 * Exposes create, read, update and delete operations on registration reason groups for an
 * organization. Each write method opens a query context for the organization, view period and an
 * operation name, begins a database transaction, and hands the work to the
 * Resource.RegistrationReasonGroup handler. It then commits the query context and, after that, the
 * transaction. The read opens a batch instead of a transaction and builds a view filter from
 * groups down to their reasons before querying. Using blocks dispose the context and the
 * transaction, so an exception thrown inside skips both commits.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using Resource = LanvoTo.WebTime.Bocif.Resource;

#endregion //Using Directives

namespace LanvoTo.WebTime.Bocif
{
	public class RegistrationReasonService : BocifService, IRegistrationReasonService
	{
		/// <summary>
		/// Handed to the BocifService base constructor to identify this service.
		/// </summary>
		public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IRegistrationReasonService";

		public RegistrationReasonService()
			: base(ServiceUri)
		{
		}

		#region Create

		public RegistrationReasonGroup CreateReasonGroup(OrganizationIdentifier oid, RegistrationReasonGroup registrationReasonGroup, ViewPeriod period)
		{
			int createdId;

			using (QueryContext.Create(this, oid, period, "IRegistrationReasonService.CreateReasonGroup"))
			using (QueryContext.Entities.Database.BeginTransaction())
			{
				createdId = Resource.RegistrationReasonGroup.Create(registrationReasonGroup);
				// The query context is committed before the database transaction; if either call
				// throws, the transaction is disposed uncommitted.
				QueryContext.Commit();
				QueryContext.Entities.Database.Commit();
			}
			// The result carries only the new id, converted to an identifier array; no other field
			// of the input group is copied into it.
			return new RegistrationReasonGroup { Id = createdId.ToIdentifierArray() };
		}

		#endregion Create

		#region Read

		public RegistrationReasonGroup[] GetReasonGroups(OrganizationIdentifier oid, Identifier contract)
		{
			ViewFilterNode node;
			List<RegistrationReasonGroup> result = null;
			EntityHandler<ReasonGroup, RegistrationReasonGroup, NameIdResourceFilter>.EntityQuery query;

			using (QueryContext.Create(this, oid, ViewPeriod.Always, "IRegistrationReasonService.GetReasonGroups"))
			using (QueryContext.Entities.Database.BeginBatch())
			{
				// The filter chain is built as root, then reason groups, then reasons under each
				// group; TryGetQuery below looks up the query by the group resource added here.
				node = QueryContext.ViewFilter.Root.AddNext(Resource.RegistrationReasonGroup);
				node.AddNext(Resource.RegistrationReason);

				// Only a null contract is handled; any other value throws ArgumentException before
				// a query runs.
				if (contract == null)
				{
					query = QueryContext.ViewFilter.TryGetQuery(Resource.RegistrationReasonGroup);
					result = new List<RegistrationReasonGroup>(query.GetResources());
				}
				else
				{
					throw new ArgumentException("Argument contract has to be null.");
				}
			}

			// This line is reached only through the null-contract branch, so result has been
			// assigned by then.
			return result.ToArray();
		}

		#endregion Read

		#region Update

		public void UpdateReasonGroupByName(OrganizationIdentifier oid, string name, RegistrationReasonGroup group, ViewPeriod period)
		{
			RegistrationReasonGroup reasonGroupToUpdate;
			using (QueryContext.Create(this, oid, period, "IRegistrationReasonService.UpdateReasonGroupByName"))
			using (QueryContext.Entities.Database.BeginTransaction())
			{
				reasonGroupToUpdate = null;
				// A null or empty name leaves the first argument to Update null; otherwise a group
				// carrying only the name is passed, and group supplies the second argument.
				if (!string.IsNullOrEmpty(name))
				{
					reasonGroupToUpdate = new RegistrationReasonGroup { Name = name };
				}

				Resource.RegistrationReasonGroup.Update(reasonGroupToUpdate, group);
				QueryContext.Commit();
				QueryContext.Entities.Database.Commit();
			}
		}

		#endregion Update

		#region Delete

		public void DeleteReasonGroup(OrganizationIdentifier oid, RegistrationReasonGroup group, ViewPeriod period)
		{
			using (QueryContext.Create(this, oid, period, "IRegistrationReasonService.DeleteReasonGroup"))
			using (QueryContext.Entities.Database.BeginTransaction())
			{
				Resource.RegistrationReasonGroup.Delete(group);
				QueryContext.Commit();
				QueryContext.Entities.Database.Commit();
			}
		}

		#endregion Delete

		public void UpdateReasonGroup(OrganizationIdentifier oid, RegistrationReasonGroup group, ViewPeriod period)
		{
			// The operation name is built from the interface type name, giving
			// "IRegistrationReasonService.UpdateReasonGroup", the same form as the literals above.
			using (QueryContext.Create(this, oid, period, typeof(IRegistrationReasonService).Name + ".UpdateReasonGroup"))
			using (QueryContext.Entities.Database.BeginTransaction())
			{
				Resource.RegistrationReasonGroup.Update(group);
				QueryContext.Commit();
				QueryContext.Entities.Database.Commit();
			}
		}

		public void UpdateReasonGroups(OrganizationIdentifier oid, RegistrationReasonGroup[] groups, ViewPeriod period)
		{
			using (QueryContext.Create(this, oid, period, typeof(IRegistrationReasonService).Name + ".UpdateReasonGroups"))
			using (QueryContext.Entities.Database.BeginTransaction())
			{
				// All groups go through one UpdateCollection call inside one transaction, which is
				// committed once after the call returns.
				Resource.RegistrationReasonGroup.UpdateCollection(groups);
				QueryContext.Commit();
				QueryContext.Entities.Database.Commit();
			}
		}

		public void DeleteReasonGroupById(OrganizationIdentifier oid, Identifier id, ViewPeriod period)
		{
			using (QueryContext.Create(this, oid, period, typeof(IRegistrationReasonService).Name + ".DeleteReasonGroupById"))
			using (QueryContext.Entities.Database.BeginTransaction())
			{
				// The group is addressed by its identifier through the shared ServiceResourceCalls
				// helper instead of a group object.
				ServiceResourceCalls.DeleteByIdentifier(Resource.RegistrationReasonGroup, id);
				QueryContext.Commit();
				QueryContext.Entities.Database.Commit();
			}
		}

		public void DeleteReasonGroupByName(OrganizationIdentifier oid, string name, RegistrationReasonGroup group, ViewPeriod period)
		{
			using (QueryContext.Create(this, oid, period, typeof(IRegistrationReasonService).Name + ".DeleteReasonGroupByName"))
			using (QueryContext.Entities.Database.BeginTransaction())
			{
				// The group passed to Delete is described only by the given name.
				Resource.RegistrationReasonGroup.Delete(new RegistrationReasonGroup { Name = name });
				QueryContext.Commit();
				QueryContext.Entities.Database.Commit();
			}
		}
	}
}
