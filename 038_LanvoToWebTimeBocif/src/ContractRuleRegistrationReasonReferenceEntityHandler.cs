/*
 * Manages the links between a contract rule and a registration reason, each carrying a numeric
 * Value. The rule comes from ResourceContext.ContractRuleId, not from the resource. GetCacheKeys
 * derives lookup keys from that rule id, the value, and the reason's identifiers or its code and
 * group. Creation and deletion require the contract-assignment right; reading requires the show
 * right, and GetQuery returns EmptyQuery without it. GetQuery can narrow results to one rule or to
 * all rules of one contract. The nested query class maps each link back to a resource using the
 * reason and group loaded by the include field.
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
  /// <summary>
  /// Handler for links between a contract rule and a registration reason; the rule id is stored as
  /// RalnerelInstanceId.
  /// </summary>
  public class ContractRuleRegistrationReasonReferenceEntityHandler : ManagedEntityHandler<RalnerelInstance2RegistrationReason, RegistrationReasonReference, ResourceFilter>
  {
    #region Constraints

    /// <summary>
    /// Yields nothing unless a rule id is in context, the value is specified and a reason is given.
    /// It then yields one key per reason identifier and one for the code and group pair when both
    /// are set. For rule 9, value 1 and code C in group G, the second key's text is "9$1$C$G".
    /// </summary>
    protected override IEnumerable<string> GetCacheKeys(RegistrationReasonReference resource)
    {
      if (ResourceContext.ContractRuleId.HasValue && resource.ValueSpecified && resource.RegistrationReason != null)
      {
        if (resource.RegistrationReason.Id != null)
        {
          foreach (Identifier reasonId in resource.RegistrationReason.Id)
          {
            yield return CacheKey("ContractRuleId+Value+ReasonId", ResourceContext.ContractRuleId + "$" + resource.Value + "$" + reasonId.Source + "$" + reasonId.Value);
          }
        }
        if (resource.RegistrationReason.Code != null && resource.RegistrationReason.Group != null)
          yield return CacheKey("ContractRuleId+Value+ReasonCodeGroup", ResourceContext.ContractRuleId + "$" + resource.Value + "$" + resource.RegistrationReason.Code + "$" + resource.RegistrationReason.Group);
      }
    }

    #endregion

    #region IEntityHandler implementation

    protected override RalnerelInstance2RegistrationReason CreateEntity(RegistrationReasonReference resource)
    {
      Authorization.AssertGlobalRight(Right.ContractAssingment);

      RalnerelInstance2RegistrationReason result = QueryContext.Entities.RalnerelInstance2RegistrationReason.New();

      // Both checks throw ValueMissingException, so a link is never saved without a rule or a
      // reason.
      if (ResourceContext.ContractRuleId == null)
        throw ValueMissingException.ForResource<RegistrationReasonReference>("ContractRule");
      result.RalnerelInstanceId = (int)ResourceContext.ContractRuleId;
      if (resource.RegistrationReason == null)
        throw ValueMissingException.ForResource<RegistrationReasonReference>("RegistrationReason");
      // The reason is created or updated through the registration reason handling, and the
      // resulting id is stored on the link.
      result.ReasonId = Resource.RegistrationReason.CreateOrUpdate(resource.RegistrationReason);
      // An unspecified value is stored as 0.
      result.Value = resource.ValueSpecified ? resource.Value : 0;

      result.Save();
      return result;
    }

    protected override void UpdateEntity(RegistrationReasonReference resource, RalnerelInstance2RegistrationReason entity)
    {
    }

    protected override void DeleteEntity(RegistrationReasonReference resourceToDelete, RalnerelInstance2RegistrationReason entityToDelete)
    {
      Authorization.AssertGlobalRight(Right.ContractAssingment);

      entityToDelete.Delete();
    }

    public override EntityQuery GetQuery()
    {
      if (!Authorization.TryAssertGlobalRight(Right.ShowContractAssingment))
        return EmptyQuery;

      ContractRuleRegistrationReasonReferenceEntityQuery q = new ContractRuleRegistrationReasonReferenceEntityQuery();
      // A rule id in context takes precedence over a contract id; when both are set, only that
      // rule's links are loaded.
      if (ResourceContext.ContractRuleId.HasValue)
      {
        q.Query = QueryContext.Entities.RalnerelInstance2RegistrationReason.Load(
            o => o.RalnerelInstanceId == (int)ResourceContext.ContractRuleId,
            include
          );
      }
      else if (ResourceContext.ContractId.HasValue)
      {
        // With only a contract in context, the filter goes through each link's rule instance to
        // its ContractId, returning the links of all rules of that contract.
        q.Query = QueryContext.Entities.RalnerelInstance2RegistrationReason.Load(
            o => o.RalnerelInstanceOrNull.ContractId == ResourceContext.ContractId,
            include
          );
      }
      else
      {
        // With neither id in context, links for every rule are returned.
        q.Query = QueryContext.Entities.RalnerelInstance2RegistrationReason.Load(
              include: include
            );
      }
      return q;
    }

    public class ContractRuleRegistrationReasonReferenceEntityQuery : EntityQuery
    {
      public IEnumerable<RalnerelInstance2RegistrationReason> Query { get; set; }

      protected override IEnumerable<KeyValuePair<RalnerelInstance2RegistrationReason, RegistrationReasonReference>> GetResultsInternal()
      {
        // Each result has ValueSpecified set, matching the condition GetCacheKeys requires before
        // producing keys.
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
              Group = q.Reason.ReasonGroup.Name,
            }
          })
        );
      }
    }

    #endregion

    /// <summary>
    /// Loads each link's reason and that reason's group along with the link, because
    /// GetResultsInternal reads Reason and ReasonGroup for every row.
    /// </summary>
    Include<RalnerelInstance2RegistrationReason.Operands> include = new Include<RalnerelInstance2RegistrationReason.Operands>(
      i => i.ReasonOrNull & i.ReasonOrNull.ReasonGroupOrNull
    );

  }
}
