/*
 * Exposes create, read, update and delete for contracts, each wrapping a call on the
 * Resource.Contract handler in a QueryContext opened for the organization and view period. Writes
 * run in a database transaction and commit the context before the database. The read runs in a
 * batch and first builds a tree of query nodes under the view filter's root, so that rules,
 * intervals, reasons and references load with each contract.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using LanvoTo.Bocif;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class ContractService : BocifService, IContractService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IContractService";

        public ContractService() : base(ServiceUri) 
        {
        }

        public Contract CreateContract(OrganizationIdentifier oid, Contract contract, ViewPeriod period)
        {
            int result;
            // The transaction is opened from the context's Entities, so the context must exist
            // first; the nested using blocks dispose the transaction before the context.
            using (QueryContext.Create(this, oid, period, "IContractService.CreateContract"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                result = Resource.Contract.Create(contract);
                // The context is committed before the database; if Create or this commit throws,
                // the database Commit is never reached.
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
            // Only the new id is returned. An id of 42 comes back as a Contract whose Id is
            // 42.ToIdentifierArray(), with every other field unset.
            return new Contract { Id = result.ToIdentifierArray() };
        }

        public Contract[] GetContracts(OrganizationIdentifier oid, Identifier[] contractIds, ViewPeriod period)
        {
            Contract[] result;
            using (QueryContext.Create(this, oid, period, "IContractService.GetContracts"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                // AddNext returns the node it adds, so each variable is a branch point: contract,
                // then rule, then rule interval, each with its referenced resources beneath it.
                var contractQuery = QueryContext.ViewFilter.Root.AddNext(Resource.Contract);
                var contractReasonGroupQuery = contractQuery.AddNext(Resource.ContractReason);
                contractQuery.AddNext(Resource.ContractNamedPeriodReference);
                contractQuery.AddNext(Resource.ContractScheduleIntervalTypeReference);
                contractQuery.AddNext(Resource.ContractAccountReference);
                contractQuery.AddNext(Resource.ContractRegistrationReasonReference);
                // Reason groups hang under the contract reason node, not directly under the
                // contract.
                contractReasonGroupQuery.AddNext(Resource.RegistrationReasonGroup);

                var contractRuleQuery = contractQuery.AddNext(Resource.ContractRule);
                contractRuleQuery.AddNext(Resource.ContractRuleNamedPeriodReference);
                contractRuleQuery.AddNext(Resource.ContractRuleScheduleIntervalTypeReference);
                contractRuleQuery.AddNext(Resource.ContractRuleAccountReference);
                contractRuleQuery.AddNext(Resource.ContractRuleRegistrationReasonReference);

                var contractRuleIntervalQuery = contractRuleQuery.AddNext(Resource.ContractRuleInterval);
                contractRuleIntervalQuery.AddNext(Resource.ScheduleIntervalType);
                contractRuleIntervalQuery.AddNext(Resource.RegistrationReason);
                contractRuleIntervalQuery.AddNext(Resource.Account);

                List<Contract> contracts;
                if (contractIds == null)
                {
                    // The contract node added above is fetched back and run with all its child
                    // nodes, so the tree must be complete before GetResources.
                    EntityHandler<Entities.Contract, Contract, NameIdResourceFilter>.EntityQuery query = QueryContext.ViewFilter.TryGetQuery(Resource.Contract);
                    contracts = new List<Contract>(query.GetResources());
                }
                else
                {
                    throw new NotImplementedException();
                }
                // The array is filled inside the using blocks and returned after they close.
                result = contracts.ToArray();
            }
            return result;
        }

        public void UpdateContract(OrganizationIdentifier oid, Contract contract, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IContractService.UpdateContract"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.Contract.Update(contract);
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }

        public void DeleteContract(OrganizationIdentifier oid, Identifier contractId, ViewPeriod period)
        {
            using (QueryContext.Create(this, oid, period, "IContractService.DeleteContract"))
            using (QueryContext.Entities.Database.BeginTransaction())
            {
                Resource.Contract.Delete(new Contract { Id = contractId.ToIdentifierArray() });
                QueryContext.Commit();
                QueryContext.Entities.Database.Commit();
            }
        }
    }
}
