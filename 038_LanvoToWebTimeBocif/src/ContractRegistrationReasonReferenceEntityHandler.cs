/*
 * Manages the links between a contract and a registration reason, each carrying a numeric Value.
 * The contract comes from ResourceContext.ContractId, not from the resource. GetCacheKeys builds
 * lookup keys from that contract id, the value, and the reason's identifiers or its code and
 * group. CreateEntity and DeleteEntity require the contract-assignment right; GetQuery requires
 * the show right and returns EmptyQuery without it. The nested query class maps each loaded link
 * back to a resource, reading the reason and reason group that the include field loads with it.
 */
#region Using directives

using System.Collections.Generic;

using LanvoTo.Entities;
using LanvoTo.Transformations;

using PRITANEX.Collections;
using PRITANEX.Shared.Orm;

#endregion

namespace LanvoTo.WebTime.Bocif
{
  public class ContractRegistrationReasonReferenceEntityHandler : ManagedEntityHandler<Contract2RegistrationReason, RegistrationReasonReference, ResourceFilter>
  {
    #region Constraints

    /// <summary>
    /// Yields no keys unless a contract id is in context, the value is specified and a reason is
    /// given. It then yields one key per reason identifier, plus one more when both code and group
    /// are set. For contract 5, value 2 and an identifier with source S and value 7, the key text
    /// is "5$2$S$7".
    /// </summary>
    protected override IEnumerable<string> GetCacheKeys(RegistrationReasonReference resource)
    {
      if (ResourceContext.ContractId.HasValue && resource.ValueSpecified && resource.RegistrationReason != null)
      {
        if (resource.RegistrationReason.Id != null)
        {
          foreach (Identifier reasonId in resource.RegistrationReason.Id)
          {
            yield return CacheKey("ContractId+Value+ReasonId", ResourceContext.ContractId + "$" + resource.Value + "$" + reasonId.Source + "$" + reasonId.Value);
          }
        }

        if (resource.RegistrationReason.Code != null && resource.RegistrationReason.Group != null)
          yield return CacheKey("ContractId+Value+ReasonCodeGroup", ResourceContext.ContractId + "$" + resource.Value + "$" + resource.RegistrationReason.Code + "$" + resource.RegistrationReason.Group);
      }
    }

    #endregion

    #region IEntityHandler implementation

    protected override Contract2RegistrationReason CreateEntity(RegistrationReasonReference resource)
    {
      Authorization.AssertGlobalRight(Right.ContractAssingment);

      Contract2RegistrationReason result = QueryContext.Entities.Contract2RegistrationReason.New();

      // Each check throws ValueMissingException naming the missing part, so no link is saved
      // without both a contract and a reason.
      if (ResourceContext.ContractId == null)
        throw ValueMissingException.ForResource<RegistrationReasonReference>("Contract");
      result.ContractId = (int)ResourceContext.ContractId;
      if (resource.RegistrationReason == null)
        throw ValueMissingException.ForResource<RegistrationReasonReference>("RegistrationReason");
      // The reason itself is created or updated first, and the id returned for it is stored on the
      // link.
      result.ReasonId = Resource.RegistrationReason.CreateOrUpdate(resource.RegistrationReason);
      // An unspecified value is saved as 0.
      result.Value = resource.ValueSpecified ? resource.Value : 0;

      result.Save();
      return result;
    }

    protected override void UpdateEntity(RegistrationReasonReference resource, Contract2RegistrationReason entity)
    {
    }

    protected override void DeleteEntity(RegistrationReasonReference resourceToDelete, Contract2RegistrationReason entityToDelete)
    {
      Authorization.AssertGlobalRight(Right.ContractAssingment);

      entityToDelete.Delete();
    }

    public override EntityQuery GetQuery()
    {
      if (!Authorization.TryAssertGlobalRight(Right.ShowContractAssingment))
        return EmptyQuery;

      ContractRegistrationReasonReferenceEntityQuery q = new ContractRegistrationReasonReferenceEntityQuery();
      // With a contract in context only that contract's links are loaded; otherwise links for
      // every contract are returned.
      if (ResourceContext.ContractId.HasValue)
      {
        q.Query = QueryContext.Entities.Contract2RegistrationReason.Load(
          o => o.ContractId == (int)ResourceContext.ContractId,
          include
        );
      }
      else
      {
        q.Query = QueryContext.Entities.Contract2RegistrationReason.Load(
          include: include
        );
      }
      return q;
    }

    public class ContractRegistrationReasonReferenceEntityQuery : EntityQuery
    {
      public IEnumerable<Contract2RegistrationReason> Query { get; set; }

      protected override IEnumerable<KeyValuePair<Contract2RegistrationReason, RegistrationReasonReference>> GetResultsInternal()
      {
        // Each row is reported with ValueSpecified set, so a returned resource meets the value
        // condition that GetCacheKeys checks.
        return Query.Select(
          q => QueryResult(q, new RegistrationReasonReference()
          {
            Value = q.Value,
            ValueSpecified = true,
            RegistrationReason = new RegistrationReason()
            {
              Id = q.Reason.Id.ToIdentifierArray(),
              Code = q.Reason.Code,
              Text = q.Reason.Text,
              Group = q.Reason.ReasonGroup.Name
            }
          })
        );
      }
    }

    #endregion

    /// <summary>
    /// Loads each link's reason together with its reason group, which GetResultsInternal reads for
    /// Code, Text and Group.
    /// </summary>
    Include<Contract2RegistrationReason.Operands> include = new Include<Contract2RegistrationReason.Operands>(
      i => i.ReasonOrNull & i.ReasonOrNull.ReasonGroupOrNull
    );

  }
}
